using System;
using System.Runtime.InteropServices;

/// <summary>
/// The PROPSHEETHEADER structure that <see cref="PropertySheetNative.PropertySheet"/> takes; the
/// unions of the native structure are held as pointers.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct PropertySheetHeader
{
	public int dwSize;
	public int dwFlags;
	public IntPtr hwndParent;
	public IntPtr hInstance;
	public IntPtr hIcon;
	public string pszCaption;
	public int nPages;
	public IntPtr nStartPage;
	public IntPtr phpage;
	public IntPtr pfnCallback;
	public IntPtr hbmWatermark;
	public IntPtr hplWatermark;
	public IntPtr hbmHeader;
}
