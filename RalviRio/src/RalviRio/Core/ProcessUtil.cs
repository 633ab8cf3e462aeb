using System.Linq;
using System.Text;

namespace RalviRio.Core
{
	public static class ProcessUtil
	{
		/// <summary>
		/// Joins the arguments into one command line that the started process splits back into the
		/// same arguments: an argument of plain characters stays as it is; any other is quoted, with
		/// its quotes escaped and the backslashes before a quote (or before the closing quote)
		/// doubled.
		/// </summary>
		public static string EscapeAndQuoteArgumentsIfRequired(string[] args)
		{
			return string.Join(" ", args.Select(EscapeAndQuoteArgumentIfRequired));
		}

		private static string EscapeAndQuoteArgumentIfRequired(string arg)
		{
			if (arg.Length > 0 && arg.All(c => char.IsLetterOrDigit(c) || "-_./:=,+@%".IndexOf(c) >= 0))
			{
				return arg;
			}

			var text = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in arg)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				text.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				text.Append(c);
				backslashes = 0;
			}
			text.Append('\\', backslashes * 2);
			return text.Append('"').ToString();
		}
	}
}
