using Microsoft.Win32;

namespace RalviRio.Core
{
	public static class Registry2
	{
		/// <summary>
		/// The string value, or null when the key or the value does not exist.
		/// </summary>
		public static string GetStringValue(RegistryHive hive, string keyName, string valueName, RegistryView view)
		{
			using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
			using (var key = baseKey.OpenSubKey(keyName))
			{
				return key?.GetValue(valueName) as string;
			}
		}
	}
}
