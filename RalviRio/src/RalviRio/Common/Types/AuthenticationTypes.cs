namespace RalviRio.Common.Types
{
	/// <summary>
	/// How the client signs in; the number is passed to it as /a:.
	/// </summary>
	public enum AuthenticationTypes
	{
		Default = 0,
		Windows = 1
	}
}
