using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace RalviRio.Core
{
	/// <summary>
	/// The debug log. Each line carries the time and the level and goes to every output added.
	/// </summary>
	public static class Log
	{
		private static readonly List<DebugLogOutput> outputs = new List<DebugLogOutput>();

		public static void AddOutput(DebugLogOutput output)
		{
			lock (outputs)
			{
				outputs.Add(output);
			}
		}

		public static void Info(string format, params object[] args)
		{
			Write("INFO", Format(format, args));
		}

		public static void Warn(string format, params object[] args)
		{
			Write("WARN", Format(format, args));
		}

		public static void Error(string format, params object[] args)
		{
			Write("ERROR", Format(format, args));
		}

		public static void Exception(string context, Exception exception)
		{
			Write("ERROR", context + ": " + exception);
		}

		/// <summary>
		/// Each '$' in the format takes the next argument; a '$' with no argument left stays as it is.
		/// </summary>
		private static string Format(string format, object[] args)
		{
			var text = new StringBuilder();
			int next = 0;
			foreach (char c in format)
			{
				if (c == '$' && args != null && next < args.Length)
				{
					text.Append(args[next++]);
				}
				else
				{
					text.Append(c);
				}
			}
			return text.ToString();
		}

		private static void Write(string level, string message)
		{
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + level + " " + message;
			lock (outputs)
			{
				foreach (var output in outputs)
				{
					output.WriteLine(line);
				}
			}
		}
	}

	public abstract class DebugLogOutput
	{
		public abstract void WriteLine(string line);
	}
}
