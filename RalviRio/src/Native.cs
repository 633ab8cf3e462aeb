/*
 * Imports the comctl32 PropertySheet call and turns a native UTF-16 string pointer into a managed
 * string, releasing the native buffer.
 */
using System;
using System.Runtime.InteropServices;

#region NativeMethods
internal sealed class PropertySheetNative
{
	[DllImport("comctl32.dll", EntryPoint = "PropertySheet")]
	public static extern int PropertySheet([In, MarshalAs(UnmanagedType.Struct)] ref PropertySheetHeader psh);
}
#endregion

internal sealed class PointerStringConverter
{
	static public string LPWStrToString(IntPtr lpwstr)
	{
		string tmp = Marshal.PtrToStringUni(lpwstr);
		// The pointer must come from the COM task allocator. It is freed right after copying, so
		// callers must not use or free it again.
		Marshal.FreeCoTaskMem(lpwstr);
		return tmp;
	}
}
