using RalviRio.Common;
using RalviRio.Core;
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Threading;

namespace RalviRio.ClientLauncher
{
	/// <summary>
	/// This class is used to download files of the RalviRio Client from the client delivery service that is
	/// running on a RalviRio Server.
	/// </summary>
	public class ClientLauncherTcpClient : ClientLauncherClient
	{
		#region Types
		/// <summary>
		/// The commands that are sent to the client delivery service.
		/// </summary>
		private enum MSCLCommandType : byte
		{
			End = 0,
			Connect = 5,
			Download = 6
		}

		/// <summary>
		/// The result codes that are returned by the client delivery service.
		/// </summary>
		private enum MSCLResult : byte
		{
			OK = 0,
			Error = 1
		}
		#endregion

		#region Fields
		/// <summary>
		/// This is the network stream that is used to communicate with the client delivery service.
		/// It is always non-null if connected to the client delivery service.
		/// </summary>
		private Stream stream;

		/// <summary>
		/// This is the <see cref="TcpClient"/> instance that is used to interact with the service. It is only non-null
		/// while the service connection is open.
		/// </summary>
		private TcpClient tcpClient;
		#endregion

		#region Constructors
		public ClientLauncherTcpClient(string serverName, RemoteCertificateValidationCallback remoteCertificateValidationCallback)
		{
			// The parsed host is used both for the TCP connection and as the TLS target name, so
			// it has to match the name in the server certificate.
			ServerEndpoint networkLocation = ServerEndpoint.Parse(serverName, 8460, ServerEndpoint.ProtocolMode.Legacy);

			// initialize and connect the client
			tcpClient = new TcpClient(networkLocation.Host, networkLocation.Port);
			// Each command goes out in one write and then waits for a reply, so send it at once
			// instead of holding small packets back.
			tcpClient.NoDelay = true; // do not buffer data

			// use the underlying network stream of the client for SSL authentication
			NetworkStream networkStream = tcpClient.GetStream();
			try
			{
				// The SslStream owns the network stream, so disposing it also closes the
				// underlying connection.
				SslStream sslStream = new SslStream(networkStream, false, remoteCertificateValidationCallback);
				try
				{
					// authenticate the encrypted stream as a client using the host name of the server
					// load only the default protocols for TLS/SSL; because we want to fall back gracefully to lower
					// protocol versions
					sslStream.AuthenticateAsClient(networkLocation.Host, null, TlsSettings.DefaultTlsProtocols, true);

					// use the encrypted stream for all further communication
					stream = sslStream;
				}
				catch
				{
					// If the handshake fails, the SslStream is released here and the outer catch
					// frees the socket, so a failed constructor leaves no open connection.
					DisposeHelper.DisposeAndNull(ref sslStream);
					throw;
				}
			}
			catch (Exception ex)
			{
				DisposeHelper.SafeDisposeAndNull(ref networkStream);
				DisposeHelper.SafeDisposeAndNull(ref tcpClient);

				// enrich the exception when the server certificate is invalid
				if (ex is AuthenticationException && CertificateValidator.LastCaughtCertificateValidationException != null)
				{
					// The validation exception recorded by CertificateValidator replaces the
					// generic handshake failure, so the caller sees the certificate problem.
					throw CertificateValidator.LastCaughtCertificateValidationException;
				}

				// e.g. if host refuses, timeout, dns resolution fails, etc.
				throw;
			}
		}
		#endregion

		#region Methods - Public
		public override void Dispose()
		{
			// send command end
			if (stream != null)
			{
				// The End command tells the service the session is over. The stream is null after
				// a failed Connect or Download, so nothing is sent over a broken session.
				stream.WriteByte((byte)ClientLauncherTcpClient.MSCLCommandType.End);
			}

			// close stream
			DisposeHelper.SafeDisposeAndNull(ref stream);

			// if connected to the server, close the TCP client
			DisposeHelper.SafeDisposeAndNull(ref tcpClient);
		}

		public override string Connect()
		{
			string errorText;
			try
			{
				// build the connect command
				MemoryStream ms = new MemoryStream();
				BinaryWriter bw = new BinaryWriter(ms);
				bw.Write((byte)ClientLauncherTcpClient.MSCLCommandType.Connect);
				// Wire layout: command byte, culture, UI culture, app version, all sent together
				// in one write.
				WireWriter.MSWriteSafeShortString(bw, Thread.CurrentThread.CurrentCulture.Name);
				WireWriter.MSWriteSafeShortString(bw, Thread.CurrentThread.CurrentUICulture.Name);
				WireWriter.MSWriteSafeShortString(bw, MSEnv.AppVersion);

				// transmit command
				byte[] cmd = ms.ToArray();
				stream.Write(cmd, 0, cmd.Length);
				stream.Flush();

				// read the result
				BinaryReader br = new BinaryReader(stream);
				// One result byte follows. OK is followed by the client version string, Error by a
				// message, and any other byte is treated as a protocol error.
				switch (br.ReadByte())
				{
				case (byte)ClientLauncherTcpClient.MSCLResult.OK:

					// connected, return client version
					return WireReader.MSReadString(br);

				case (byte)ClientLauncherTcpClient.MSCLResult.Error:

					// read the error
					errorText = WireReader.MSReadString(br);
					// The server's error is thrown outside the try, so the stream is kept open.
					break;

				default:
					throw new IOException("The server returned an unknown result code.");
				}
			}
			catch
			{
				// After a failure the position in the byte stream is unknown, so the session is
				// dropped.
				DisposeHelper.DisposeAndNull(ref stream);
				throw;
			}

			// raise the error
			throw new Exception(errorText);
		}

		public override Stream Download(string clientUniqueID, Action<long, long> progressCallback)
		{
			try
			{
				// build the command to download 
				MemoryStream ms = new MemoryStream();
				BinaryWriter bw = new BinaryWriter(ms);
				bw.Write((byte)ClientLauncherTcpClient.MSCLCommandType.Download);
				WireWriter.MSWriteSafeShortString(bw, clientUniqueID);

				// transmit the command
				byte[] cmd = ms.ToArray();
				stream.Write(cmd, 0, cmd.Length);
				stream.Flush();

				// read the result
				BinaryReader br = new BinaryReader(stream);
				// A size of 0 means no file exists for this ID and no data follows, so the stream
				// stays usable.
				long size = WireReader.MSReadVInt64(br);

				// if a file size of 0 is returned, no file was found
				if (size == 0)
				{
					return null;
				}

				// download the file
				return ClientLauncherClient.InternalDownload(stream, size, progressCallback);
			}
			catch
			{
				// A partly read reply leaves the stream out of sync, so it is dropped.
				DisposeHelper.DisposeAndNull(ref stream);
				throw;
			}
		}
		#endregion
	}
}
