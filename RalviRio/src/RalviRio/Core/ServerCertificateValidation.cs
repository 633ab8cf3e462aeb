/*
 * Sets or clears the certificate check on a single HttpWebRequest, so other requests are not
 * affected; unregistering sets the callback back to null.
 */
using System.Net;
using System.Net.Security;

namespace RalviRio.Core
{
	public static class ServerCertificateValidation
	{
		public static void RegisterServerCertificateValidationCallback(HttpWebRequest request, RemoteCertificateValidationCallback callback)
		{
			request.ServerCertificateValidationCallback = callback;
		}

		public static void UnregisterServerCertificateValidationCallback(HttpWebRequest request)
		{
			request.ServerCertificateValidationCallback = null;
		}
	}
}
