using System;
using System.Reflection;

namespace MelmeRio.WebBrowser
{
	/// <summary>
	/// Late-bound access to automation objects.
	/// </summary>
	public static class ReflectionHelper
	{
		/// <summary>
		/// Reads the named property of an automation object.
		/// </summary>
		/// <param name="target">The object to read from.</param>
		/// <param name="name">Name of the property.</param>
		/// <returns>The property value.</returns>
		public static object CallProperty(object target, string name)
		{
			return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
		}
	}
}
