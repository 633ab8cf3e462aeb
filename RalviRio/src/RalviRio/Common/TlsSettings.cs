using System.Security.Authentication;

namespace RalviRio.Common
{
	public static class TlsSettings
	{
		/// <summary>
		/// TLS 1.2 and the versions before it, so that the handshake falls back to what the
		/// platform and the server allow.
		/// </summary>
		public const SslProtocols DefaultTlsProtocols = SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls;
	}
}
