/*
 * Calls the CyroTor entry point in process against a DeliveryServer and checks its exit codes, its
 * console output and the arguments the client received. It then tests the switch parser, endpoint
 * parsing and argument quoting on their own.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using RalviRio.Common;
using RalviRio.Core;
using Xunit;
using CyroTor = RalviRio.CyroTor.Program;

namespace Tests
{
	/// <summary>
	/// RalviRioCyroTor.exe, which loads RalviRio.exe from beside itself, and the rules of the
	/// command line it rests on.
	/// </summary>
	public class CommandLineTests : LauncherTest
	{
		[Fact]
		public void FetchesInstallsAndRunsTheClientReturningItsExitCode()
		{
			using (var server = new DeliveryServer())
			{
				// The client's exit code 3 comes back as the result of Main, and the client
				// receives the same arguments after a leading cmd.
				Assert.Equal(3, CyroTor.Main(new[] { "-h", server.HttpName, "-exit", "3" }));
				Assert.Equal(new[] { "cmd", "-h", server.HttpName, "-exit", "3" }, ClientArgs);

				// Over TCP the self-signed certificate passes once its thumbprint was accepted before.
				Assert.Equal(1, CyroTor.Main(new[] { "-h", server.TcpName }));
				using (var key = Registry.CurrentUser.CreateSubKey(MSConstants.RegistryRalviRioLoginKey + @"\" + MSConstants.RegistryRalviRioLoginAcceptedCertificates))
				{
					key.SetValue(server.Thumbprint, "CN=localhost");
				}
				Assert.Equal(0, CyroTor.Main(new[] { "-H", server.TcpName }));
			}
		}

		[Fact]
		public void FailsWithExitCodeOne()
		{
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				// Without -h nothing starts, and Main returns 1.
				Assert.Equal(1, CyroTor.Main(new[] { "-exit", "0" }));
				Assert.Contains("The switch -h is missing.", output.ToString());
				using (var server = new DeliveryServer("--withhold"))
				{
					Assert.Equal(1, CyroTor.Main(new[] { "-h", server.HttpName }));
					Assert.Contains("The requested client version is not available.", output.ToString());
					// Once the server has stopped, the connection fails and Main again returns 1.
					server.Dispose();
					Assert.Equal(1, CyroTor.Main(new[] { "-h", server.HttpName }));
				}
			}
			finally
			{
				// Restores a writer on standard output so that later tests do not write into this
				// StringWriter.
				Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
			}
			Assert.Empty(ClientArgs);
		}

		[Fact]
		public void SwitchesTakeTheNextArgumentAndIgnoreCase()
		{
			// A switch starts with a slash or a dash and takes the next argument as its value. The
			// prefixless gui is skipped, a missing switch reads as null, and RequireArgument
			// throws.
			var switches = new Switches(new[] { "gui", "/ENV", "Test", "-pkv3", "scope" });
			Assert.Equal("Test", switches["env"]);
			Assert.Equal("scope", switches["PKV3"]);
			Assert.Null(switches["h"]);
			Assert.Throws<ArgumentException>(() => switches.RequireArgument("h"));
		}

		[Theory]
		[InlineData("server", "server", 8460)]
		[InlineData(" server:1234 ", "server", 1234)]
		[InlineData("[::1]:1234", "::1", 1234)]
		[InlineData("[fe80::1]", "fe80::1", 8460)]
		[InlineData("fe80::1", "fe80::1", 8460)]
		public void ServerEndpointParsesHostAndPort(string text, string host, int port)
		{
			var endpoint = ServerEndpoint.Parse(text, 8460, ServerEndpoint.ProtocolMode.Legacy);
			Assert.Equal(host, endpoint.Host);
			Assert.Equal(port, endpoint.Port);
		}

		[Theory]
		[InlineData("server:")]
		[InlineData("server:70000")]
		[InlineData("[::1")]
		public void ServerEndpointRefusesMalformedNames(string text)
		{
			Assert.Throws<FormatException>(() => ServerEndpoint.Parse(text, 8460, ServerEndpoint.ProtocolMode.Legacy));
		}

		[Fact]
		public void ArgumentsArriveIntactInTheStartedProcess()
		{
			// Blanks, quotes, backslashes, a trailing backslash, an empty string and an apostrophe
			// must each survive being quoted into one command line.
			var args = new[] { "plain", "with blank", "say \"hi\"", @"back\slash", @"trailing\", @"quote\""", "", "it's" };
			using (var process = Process.Start(new ProcessStartInfo(Path.Combine(DeliveryServer.OutDir, "RalviRioClient", "RalviRioClient.exe"), ProcessUtil.EscapeAndQuoteArgumentsIfRequired(args)) { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				process.StandardOutput.ReadToEnd();
				process.WaitForExit();
			}
			Assert.Equal(args, ClientArgs);
		}
	}
}
