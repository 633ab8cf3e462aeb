/*
 * Sets the process-wide ServicePointManager protocols from TlsSettings.DefaultTlsProtocols.
 */
using System.Net;

namespace RalviRio.Common
{
	public static class AppStartup
	{
		public static void Initialize()
		{
			ServicePointManager.SecurityProtocol = (SecurityProtocolType)TlsSettings.DefaultTlsProtocols;
		}
	}
}
