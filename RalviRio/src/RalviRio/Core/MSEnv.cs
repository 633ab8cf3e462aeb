using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using RalviRio.Common.Types;

namespace RalviRio.Core
{
	/// <summary>
	/// The website environment whose name is passed to the client as /env:.
	/// </summary>
	public enum WebsiteEnvironment
	{
		Production,
		Test
	}

	public static class MSEnv
	{
		private static BrandingSettings clientBranding = new BrandingSettings();

		public static readonly Color DefaultHighlightColor = Color.FromArgb(17, 27, 88);

		public static readonly Color VeryLightGrey = Color.FromArgb(229, 229, 229);

		public static string AppDir { get; private set; }

		/// <summary>
		/// The full path of the running launcher.
		/// </summary>
		public static string AppFileName { get; private set; }

		public static string AppVersion { get; private set; }

		public static ProductType ProductType { get; set; }

		public static BrandingSettings ClientBranding
		{
			get { return clientBranding; }
			set { clientBranding = value ?? new BrandingSettings(); }
		}

		public static WebsiteEnvironment WebsiteEnvironment { get; private set; }

#if WHITELABEL
		public static bool IsWhitelabel => true;
#else
		public static bool IsWhitelabel => false;
#endif

		public static void Initialize()
		{
			var assembly = Assembly.GetEntryAssembly() ?? typeof(MSEnv).Assembly;
			AppFileName = Path.GetFullPath(assembly.Location);
			AppDir = Path.GetDirectoryName(AppFileName);
			AppVersion = assembly.GetName().Version.ToString();
		}

		/// <summary>
		/// The command line's value, else the environment variable's, else production.
		/// </summary>
		public static void InitializeWebsiteEnvironment(string fromCommandLine, string environmentVariableName)
		{
			WebsiteEnvironment environment;
			if (!Enum.TryParse(fromCommandLine, true, out environment) && !Enum.TryParse(StringUtil.Normalize(Environment.GetEnvironmentVariable(environmentVariableName)), true, out environment))
			{
				environment = WebsiteEnvironment.Production;
			}
			WebsiteEnvironment = environment;
		}

		public static string GetFullAppName(bool withVersion)
		{
			string name;
			switch (ProductType)
			{
			case ProductType.ProfessionalEdition:
				name = "RalviRio Professional Edition";
				break;
			case ProductType.ServiceProviderEdition:
				name = "RalviRio Service Provider Edition";
				break;
			default:
				name = "RalviRio Server";
				break;
			}
			return withVersion ? name + " " + AppVersion : name;
		}

		public static string GetProductAboutHtml()
		{
			return "<html><body><h1>" + WebUtility.HtmlEncode(GetFullAppName(false)) + "</h1><p>Version " + WebUtility.HtmlEncode(AppVersion) + "</p></body></html>";
		}
	}
}
