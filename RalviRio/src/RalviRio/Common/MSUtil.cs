using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using RalviRio.Core;

namespace RalviRio.Common
{
	public static class MSUtil
	{
		/// <summary>
		/// Opens the help page of the form's logical tag in the browser: through the shell on
		/// Windows, through xdg-open elsewhere.
		/// </summary>
		public static void ProcessHelpRequest(Form form)
		{
			var tag = form.GetType().GetCustomAttribute<LogicalTagAttribute>();
			string host = MSEnv.WebsiteEnvironment == WebsiteEnvironment.Production ? "www" : MSEnv.WebsiteEnvironment.ToString().ToLowerInvariant();
			string url = "https://" + host + ".ralvirio.com/help/" + (tag != null ? tag.Tag : string.Empty);
			var start = Environment.OSVersion.Platform == PlatformID.Win32NT ? new ProcessStartInfo(url) { UseShellExecute = true } : new ProcessStartInfo("xdg-open", url) { UseShellExecute = false };
			using (Process.Start(start))
			{
			}
		}
	}
}
