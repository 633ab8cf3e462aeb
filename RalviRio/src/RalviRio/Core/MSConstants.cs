namespace RalviRio.Core
{
	public static class MSConstants
	{
		/// <summary>
		/// The environment variable that names the website environment when the command line does not.
		/// </summary>
		public const string EnvVarWebsiteDeploymentClient = "RALVIRIO_WEBSITE_DEPLOYMENT";

		/// <summary>
		/// The login key under HKEY_CURRENT_USER: the server name, the always-connect flag, the
		/// language and the accepted certificates.
		/// </summary>
		public const string RegistryRalviRioLoginKey = @"Software\RalviRio\Client\Login";
		public const string RegistryRalviRioLoginHostname = "Hostname";
		public const string RegistryRalviRioLoginAlwaysConnectToThisServer = "AlwaysConnectToThisServer";
		public const string RegistryRalviRioLoginLanguage = "Language";
		public const string RegistryRalviRioLoginAcceptedCertificates = "AcceptedCertificates";

		/// <summary>
		/// The server key under HKEY_LOCAL_MACHINE.
		/// </summary>
		public const string RegistryRalviRioServerKey = @"SOFTWARE\RalviRio\Server";
		public const string RegistryRalviRioServerLastStartError = "LastStartError";

		/// <summary>
		/// The group policies of the client under HKEY_LOCAL_MACHINE.
		/// </summary>
		public const string RegistryRalviRioClientPoliciesKey = @"SOFTWARE\Policies\RalviRio\Client";
	}
}
