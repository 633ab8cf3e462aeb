// Stand-in for the client delivery server that the launcher downloads the client from, used so
// that the project can run here. It zips a folder at start and serves it over TCP with TLS 1.2
// and over HTTP, both on 127.0.0.1 only, until it is killed.
//
// Options: --folder <dir> (required), --version <text> (default 1.0.0, no '-'), --host <name>
// (certificate name, default localhost), --tcp-port <n> (default 8460), --http-port <n>
// (default 8461), --tamper (serve bytes whose hash does not match the ID), --withhold (answer
// every download as an unknown ID).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using RalviRio.Common;

namespace ClientDeliveryServer
{
	public static class Program
	{
		const byte CommandEnd = 0;
		const byte CommandConnect = 5;
		const byte CommandDownload = 6;
		const byte ResultOK = 0;

		static string _clientUniqueID;
		static byte[] _servedBytes;
		static X509Certificate2 _certificate;
		static bool _withhold;

		public static int Main(string[] args)
		{
			string folder = null;
			string version = "1.0.0";
			string host = "localhost";
			int tcpPort = 8460;
			int httpPort = 8461;
			bool tamper = false;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
				case "--folder": folder = args[++i]; break;
				case "--version": version = args[++i]; break;
				case "--host": host = args[++i]; break;
				case "--tcp-port": tcpPort = int.Parse(args[++i]); break;
				case "--http-port": httpPort = int.Parse(args[++i]); break;
				case "--tamper": tamper = true; break;
				case "--withhold": _withhold = true; break;
				default:
					Console.Error.WriteLine("Unknown option " + args[i]);
					return 2;
				}
			}
			if (folder == null || !Directory.Exists(folder))
			{
				Console.Error.WriteLine("Usage: ClientDeliveryServer --folder <dir> [--version <text>] [--host <name>] [--tcp-port <n>] [--http-port <n>] [--tamper] [--withhold]");
				return 2;
			}
			if (version.Contains('-'))
			{
				// The launcher splits the ID at its only '-'.
				Console.Error.WriteLine("The version must not contain '-'.");
				return 2;
			}

			byte[] archive = CreateArchive(folder);
			_clientUniqueID = version + "-" + Convert.ToHexString(SHA256.HashData(archive)).ToLowerInvariant();
			_servedBytes = archive;
			if (tamper)
			{
				_servedBytes = (byte[])archive.Clone();
				_servedBytes[_servedBytes.Length / 2] ^= 0xFF;
			}
			_certificate = CreateCertificate(host);

			var tcpListener = new TcpListener(IPAddress.Loopback, tcpPort);
			tcpListener.Start();
			var httpListener = new HttpListener();
			httpListener.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
			httpListener.Start();

			Console.WriteLine("ID: " + _clientUniqueID);
			Console.WriteLine("Certificate thumbprint: " + _certificate.Thumbprint);
			Console.WriteLine($"TCP port: {tcpPort} (TLS 1.2), HTTP port: {httpPort}" + (tamper ? ", tampered download" : "") + (_withhold ? ", downloads withheld" : ""));

			var tcpThread = new Thread(() =>
			{
				while (true)
				{
					var tcpClient = tcpListener.AcceptTcpClient();
					Task.Run(() => ServeTcp(tcpClient));
				}
			});
			tcpThread.Start();

			while (true)
			{
				var context = httpListener.GetContext();
				Task.Run(() => ServeHttp(context));
			}
		}

		/// <summary>
		/// Zips the folder in memory, entries named relative to it with '/'.
		/// </summary>
		static byte[] CreateArchive(string folder)
		{
			string root = Path.GetFullPath(folder);
			using (var memoryStream = new MemoryStream())
			{
				using (var zip = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
				{
					foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
					{
						string name = Path.GetRelativePath(root, file).Replace(Path.DirectorySeparatorChar, '/');
						zip.CreateEntryFromFile(file, name);
					}
				}
				return memoryStream.ToArray();
			}
		}

		static X509Certificate2 CreateCertificate(string host)
		{
			using (var rsa = RSA.Create(2048))
			{
				var request = new CertificateRequest("CN=" + host, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				var san = new SubjectAlternativeNameBuilder();
				IPAddress hostAddress;
				if (IPAddress.TryParse(host, out hostAddress))
					san.AddIpAddress(hostAddress);
				else
					san.AddDnsName(host);
				if (host != "localhost")
					san.AddDnsName("localhost");
				if (host != "127.0.0.1")
					san.AddIpAddress(IPAddress.Loopback);
				request.CertificateExtensions.Add(san.Build());
				request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
				request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
				request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));

				using (var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
				{
					// Re-imported so that SslStream can use the private key on every platform.
					return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
				}
			}
		}

		static void ServeTcp(TcpClient tcpClient)
		{
			string peer = tcpClient.Client.RemoteEndPoint.ToString();
			try
			{
				using (tcpClient)
				using (var sslStream = new SslStream(tcpClient.GetStream(), false))
				{
					sslStream.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
					var reader = new BinaryReader(sslStream);
					var writer = new BinaryWriter(sslStream);
					while (true)
					{
						int command = sslStream.ReadByte();
						if (command == -1 || command == CommandEnd)
						{
							Console.WriteLine($"TCP {peer} end");
							return;
						}
						if (command == CommandConnect)
						{
							string culture = WireReader.MSReadString(reader);
							string uiCulture = WireReader.MSReadString(reader);
							string launcherVersion = WireReader.MSReadString(reader);
							Console.WriteLine($"TCP {peer} connect culture={culture} uiCulture={uiCulture} launcherVersion={launcherVersion}");
							writer.Write(ResultOK);
							WireWriter.MSWriteString(writer, _clientUniqueID);
						}
						else if (command == CommandDownload)
						{
							string clientUniqueID = WireReader.MSReadString(reader);
							bool known = !_withhold && clientUniqueID == _clientUniqueID;
							Console.WriteLine($"TCP {peer} download {clientUniqueID}" + (known ? $" -> {_servedBytes.Length} bytes" : " -> unknown"));
							if (known)
							{
								WireWriter.MSWriteVInt64(writer, _servedBytes.Length);
								writer.Write(_servedBytes);
							}
							else
							{
								WireWriter.MSWriteVInt64(writer, 0);
							}
						}
						else
						{
							Console.WriteLine($"TCP {peer} unknown command {command}, closing");
							return;
						}
						writer.Flush();
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"TCP {peer} failed: {ex.Message}");
			}
		}

		static void ServeHttp(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			string path = request.Url.AbsolutePath;
			try
			{
				if (request.HttpMethod == "POST" && path == "/client-launcher/connect/")
				{
					Console.WriteLine($"HTTP {request.RemoteEndPoint} connect");
					byte[] body = new UTF8Encoding(false).GetBytes("+" + _clientUniqueID);
					response.ContentType = "text/plain; charset=utf-8";
					response.ContentLength64 = body.Length;
					response.OutputStream.Write(body, 0, body.Length);
				}
				else if (request.HttpMethod == "POST" && path == "/client-launcher/download/")
				{
					string form;
					using (var bodyReader = new StreamReader(request.InputStream, Encoding.UTF8))
						form = bodyReader.ReadToEnd();
					string clientUniqueID = HttpUtility.ParseQueryString(form)["clientUniqueID"];
					bool known = !_withhold && clientUniqueID == _clientUniqueID;
					Console.WriteLine($"HTTP {request.RemoteEndPoint} download {clientUniqueID}" + (known ? $" -> {_servedBytes.Length} bytes" : " -> 404"));
					if (known)
					{
						response.ContentType = "application/zip";
						response.ContentLength64 = _servedBytes.Length;
						response.OutputStream.Write(_servedBytes, 0, _servedBytes.Length);
					}
					else
					{
						response.StatusCode = 404;
					}
				}
				else
				{
					Console.WriteLine($"HTTP {request.RemoteEndPoint} {request.HttpMethod} {path} -> 404");
					response.StatusCode = 404;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"HTTP {request.RemoteEndPoint} failed: {ex.Message}");
			}
			finally
			{
				response.Close();
			}
		}
	}
}
