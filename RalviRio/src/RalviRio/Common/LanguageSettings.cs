using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using RalviRio.Core;

namespace RalviRio.Common
{
	/// <summary>
	/// The languages that the resources exist for, and the user's choice among them.
	/// </summary>
	public static class LanguageSettings
	{
		private static readonly CultureInfo[] Languages = { CultureInfo.GetCultureInfo("en"), CultureInfo.GetCultureInfo("de") };

		/// <summary>
		/// The languages' native names.
		/// </summary>
		public static string[] LanguageNames => Languages.Select(GetName).ToArray();

		public static string DefaultUILanguage
		{
			get { return GetName(CurrentLanguage); }
			set { SetLanguage(Languages.FirstOrDefault(language => GetName(language) == value) ?? Languages[0]); }
		}

		public static string DefaultUILanguageCode => CurrentLanguage.Name;

		private static CultureInfo CurrentLanguage => FindLanguage(Thread.CurrentThread.CurrentUICulture) ?? Languages[0];

		/// <summary>
		/// Sets the UI culture to the language of the named culture; without a name, to the language
		/// saved before, else the system's. English when the language is not supported.
		/// </summary>
		public static void InitializeCulture(string name)
		{
			if (name == null)
			{
				using (var key = Registry.CurrentUser.OpenSubKey(MSConstants.RegistryRalviRioLoginKey))
				{
					name = StringUtil.Normalize(key?.GetValue(MSConstants.RegistryRalviRioLoginLanguage) as string) ?? CultureInfo.InstalledUICulture.Name;
				}
			}

			CultureInfo culture;
			try
			{
				culture = CultureInfo.GetCultureInfo(name);
			}
			catch (CultureNotFoundException)
			{
				culture = Languages[0];
			}
			SetLanguage(FindLanguage(culture) ?? Languages[0]);
		}

		public static void WriteToRegistry()
		{
			using (var key = Registry.CurrentUser.CreateSubKey(MSConstants.RegistryRalviRioLoginKey))
			{
				key.SetValue(MSConstants.RegistryRalviRioLoginLanguage, DefaultUILanguageCode);
			}
		}

		private static CultureInfo FindLanguage(CultureInfo culture)
		{
			return Languages.FirstOrDefault(language => language.TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName);
		}

		private static string GetName(CultureInfo language)
		{
			return language.TextInfo.ToTitleCase(language.NativeName);
		}

		private static void SetLanguage(CultureInfo language)
		{
			Thread.CurrentThread.CurrentUICulture = language;
			CultureInfo.DefaultThreadCurrentUICulture = language;
		}
	}
}
