using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RalviRio.Core
{
	/// <summary>
	/// Validates the server's certificate. A certificate with no policy errors, or one whose
	/// thumbprint the user accepted before, passes. Any other is put to the user when interactive,
	/// and refused when not.
	/// </summary>
	public static class CertificateValidator
	{
		private static string userScopeUniqueID;
		private static Func<Control> ownerProvider;

		public static ExceptionBase LastCaughtCertificateValidationException { get; private set; }

		public static string AcceptedThumbprint { get; private set; }

		public static bool ThumbprintImplicitlyAccepted { get; private set; }

		public static void InitializeInteractive(Policies policies, string userScopeUniqueID, Func<Control> ownerProvider)
		{
			CertificateValidator.userScopeUniqueID = userScopeUniqueID;
			CertificateValidator.ownerProvider = ownerProvider;
		}

		public static void InitializeNonInteractive(Policies policies, string userScopeUniqueID)
		{
			InitializeInteractive(policies, userScopeUniqueID, null);
		}

		/// <summary>
		/// Starts a connection's validation: what an earlier connection caught or accepted is cleared.
		/// </summary>
		public static RemoteCertificateValidationCallback GetRemoteCertificateValidationCallback()
		{
			LastCaughtCertificateValidationException = null;
			AcceptedThumbprint = null;
			return Validate;
		}

		private static bool Validate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == SslPolicyErrors.None)
			{
				ThumbprintImplicitlyAccepted = true;
				return true;
			}

			var certificate2 = new X509Certificate2(certificate);
			string thumbprint = certificate2.Thumbprint;
			using (var key = Registry.CurrentUser.OpenSubKey(GetAcceptedCertificatesKey()))
			{
				if (key?.GetValue(thumbprint) != null)
				{
					ThumbprintImplicitlyAccepted = true;
					return true;
				}
			}

			Control owner = ownerProvider?.Invoke();
			if (owner == null)
			{
				LastCaughtCertificateValidationException = new ExceptionBase("The certificate of the server is not trusted (" + sslPolicyErrors + "): " + certificate2.Subject + ", thumbprint " + thumbprint + ".");
				return false;
			}

			var answer = DialogResult.No;
			ReflectionUtil.SynchronizeInvoke(owner, () =>
			{
				answer = MessageBox.Show(owner, "The certificate of the server is not trusted.\n\nSubject: " + certificate2.Subject + "\nThumbprint: " + thumbprint + "\n\nDo you trust this certificate and want to connect?", "Security Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
			});
			if (answer != DialogResult.Yes)
			{
				// The user has seen the certificate and refused it: nothing more to show.
				LastCaughtCertificateValidationException = new ExceptionBase("The certificate of the server was not accepted.") { Handled = true };
				return false;
			}

			using (var key = Registry.CurrentUser.CreateSubKey(GetAcceptedCertificatesKey()))
			{
				key.SetValue(thumbprint, certificate2.Subject);
			}
			AcceptedThumbprint = thumbprint;
			ThumbprintImplicitlyAccepted = false;
			return true;
		}

		/// <summary>
		/// The accepted thumbprints are kept under the login key, in a subkey named by the user scope
		/// when one is given.
		/// </summary>
		private static string GetAcceptedCertificatesKey()
		{
			string keyName = MSConstants.RegistryRalviRioLoginKey + @"\" + MSConstants.RegistryRalviRioLoginAcceptedCertificates;
			return userScopeUniqueID == null ? keyName : keyName + @"\" + userScopeUniqueID;
		}
	}
}
