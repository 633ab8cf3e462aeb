using System;
using System.Collections.Generic;

namespace RalviRio.Common
{
	/// <summary>
	/// The command line's switches: "-name value" or "/name value"; names ignore case.
	/// </summary>
	public class Switches
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public Switches(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				if (arg.Length > 1 && (arg[0] == '-' || arg[0] == '/'))
				{
					values[arg.Substring(1)] = i + 1 < args.Length ? args[++i] : null;
				}
			}
		}

		/// <summary>
		/// The switch's value, or null when it is missing.
		/// </summary>
		public string this[string name]
		{
			get
			{
				string value;
				return values.TryGetValue(name, out value) ? value : null;
			}
		}

		public string RequireArgument(string name)
		{
			string value = this[name];
			if (value == null)
			{
				throw new ArgumentException("The switch -" + name + " is missing.");
			}
			return value;
		}
	}
}
