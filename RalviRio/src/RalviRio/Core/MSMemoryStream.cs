using System.IO;

namespace RalviRio.Core
{
	/// <summary>
	/// The memory stream that downloads and request bodies are kept in.
	/// </summary>
	public class MSMemoryStream : MemoryStream
	{
	}
}
