using System;
using System.Windows.Forms;

namespace RalviRio.Core
{
	public static class ReflectionUtil
	{
		/// <summary>
		/// Runs the action on the control's thread and waits for it.
		/// </summary>
		public static void SynchronizeInvoke(Control control, Action action)
		{
			if (control.InvokeRequired)
			{
				control.Invoke(action);
			}
			else
			{
				action();
			}
		}
	}
}
