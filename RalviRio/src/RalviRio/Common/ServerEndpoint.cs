using System;
using System.Globalization;

namespace RalviRio.Common
{
	/// <summary>
	/// A server's host and port, parsed from "host", "host:port", "[v6]" or "[v6]:port".
	/// </summary>
	public class ServerEndpoint
	{
		public enum ProtocolMode
		{
			Legacy
		}

		public string Host { get; private set; }

		public int Port { get; private set; }

		public static ServerEndpoint Parse(string text, int defaultPort, ProtocolMode mode)
		{
			string host = text.Trim();
			string port = null;
			if (host.StartsWith("["))
			{
				int end = host.IndexOf(']');
				if (end < 0 || (end + 1 < host.Length && host[end + 1] != ':'))
				{
					throw new FormatException("Invalid server name: " + text);
				}
				port = end + 1 < host.Length ? host.Substring(end + 2) : null;
				host = host.Substring(1, end - 1);
			}
			else if (host.IndexOf(':') >= 0 && host.IndexOf(':') == host.LastIndexOf(':'))
			{
				// A single colon separates the port; more than one is a bare IPv6 address.
				port = host.Substring(host.IndexOf(':') + 1);
				host = host.Substring(0, host.IndexOf(':'));
			}

			int portNumber = defaultPort;
			if (host.Length == 0 || (port != null && (!int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out portNumber) || portNumber < 1 || portNumber > 65535)))
			{
				throw new FormatException("Invalid server name: " + text);
			}
			return new ServerEndpoint { Host = host, Port = portNumber };
		}
	}
}
