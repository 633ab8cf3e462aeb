using System;
using Microsoft.Win32;
using RalviRio.Common.Types;

namespace RalviRio.Core
{
	/// <summary>
	/// The group policies of the client; a value that is not set is null (Auth: its default).
	/// </summary>
	public class Policies
	{
		public string ServerName { get; private set; }

		/// <summary>
		/// A culture name, or "(System)" for the system's language.
		/// </summary>
		public string Language { get; private set; }

		public AuthenticationTypes Auth { get; private set; }

		public bool? RememberPassword { get; private set; }

		public static Policies CreateFromRegistry()
		{
			var policies = new Policies();
			using (var key = Registry.LocalMachine.OpenSubKey(MSConstants.RegistryRalviRioClientPoliciesKey))
			{
				if (key != null)
				{
					policies.ServerName = StringUtil.Normalize(key.GetValue("ServerName") as string);
					policies.Language = StringUtil.Normalize(key.GetValue("Language") as string);
					object auth = key.GetValue("Auth");
					if (auth != null)
					{
						policies.Auth = (AuthenticationTypes)Convert.ToInt32(auth);
					}
					object rememberPassword = key.GetValue("RememberPassword");
					if (rememberPassword != null)
					{
						policies.RememberPassword = Convert.ToInt32(rememberPassword) != 0;
					}
				}
			}
			return policies;
		}
	}
}
