/*
 * Runs ClientLauncherLogic.ProvideClient against a DeliveryServer and uses the reported status
 * texts to tell whether a download happened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalviRio.ClientLauncher;
using Xunit;

namespace Tests
{
	public class ClientLauncherLogicTests : LauncherTest
	{
		/// <summary>
		/// Records, in order, every status text the logic reports during one ProvideClient call.
		/// </summary>
		private static List<string> Provide(string serverName)
		{
			var statuses = new List<string>();
			new ClientLauncherLogic { StatusCallback = statuses.Add }.ProvideClient(serverName);
			return statuses;
		}

		[Fact]
		public void ReusesAValidInstallAndDownloadsWhenItChanged()
		{
			using (var server = new DeliveryServer())
			{
				Assert.Contains(SR.LogicDownloading, Provide(server.HttpName));
				Assert.DoesNotContain(SR.LogicDownloading, Provide(server.HttpName));

				string installed = Directory.GetFiles(LauncherDir, "RalviRioClient.exe.config", SearchOption.AllDirectories)[0];
				// Appending a blank changes the installed config, so the install no longer counts
				// as valid and the next call downloads again.
				File.AppendAllText(installed, " ");
				Assert.Contains(SR.LogicDownloading, Provide(server.HttpName));
			}
		}

		[Fact]
		public void RefusesADownloadWhoseHashDoesNotMatchItsID()
		{
			using (var server = new DeliveryServer("--tamper"))
			{
				var error = Assert.Throws<Exception>(() => Provide(server.HttpName));
				Assert.Equal("The downloaded client is not valid.", error.Message);
				// A refused download leaves no directory behind in the launcher folder.
				Assert.Empty(Directory.GetDirectories(LauncherDir));
			}
		}
	}
}
