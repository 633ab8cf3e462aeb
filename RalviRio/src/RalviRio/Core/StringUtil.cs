namespace RalviRio.Core
{
	public static class StringUtil
	{
		/// <summary>
		/// Trims the text; null, empty or blank text gives null.
		/// </summary>
		public static string Normalize(string text)
		{
			if (text == null)
			{
				return null;
			}
			text = text.Trim();
			return text.Length == 0 ? null : text;
		}
	}
}
