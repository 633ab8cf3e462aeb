// Stand-in for the RalviRio client that the launcher installs and starts, used so that the
// project can run here. It prints its arguments, one a line, appends them to the file named in
// RALVIRIO_CLIENT_ARGS_FILE when that is set, and exits with the number after "-exit", else 0.
using System;
using System.IO;

namespace RalviRioClient
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			foreach (var arg in args)
				Console.WriteLine(arg);

			var argsFile = Environment.GetEnvironmentVariable("RALVIRIO_CLIENT_ARGS_FILE");
			if (!string.IsNullOrEmpty(argsFile))
				File.AppendAllLines(argsFile, args);

			int exitCode = 0;
			int index = Array.IndexOf(args, "-exit");
			if (index >= 0 && index + 1 < args.Length)
				int.TryParse(args[index + 1], out exitCode);
			return exitCode;
		}
	}
}
