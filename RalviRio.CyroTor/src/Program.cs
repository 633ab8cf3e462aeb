using System;
using System.IO;
using System.Reflection;

namespace RalviRio.CyroTor
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			try
			{
				// Resolves RalviRio.exe beside this assembly's own file, not the working directory;
				// the second argument true is passed as the silent flag.
				return (int)Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.GetModules()[0].FullyQualifiedName), "RalviRio.exe")).GetType("RalviRioCmdEntryPoint", true).InvokeMember("EntryPoint", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, new object[] { args, true });
			}
			catch (Exception)
			{
				// Any failure to load, find or invoke the entry point, or an exception it throws,
				// becomes exit code 1.
				return 1;
			}
		}
	}
}
