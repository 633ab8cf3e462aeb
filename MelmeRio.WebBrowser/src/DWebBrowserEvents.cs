/*
 * Declares the dispatch sink that receives the older WebBrowser events. The COM runtime invokes
 * each method by its DispId, so those numbers decide which event a call delivers, not the method
 * names. A handler stops a navigation or a new window by setting the ref cancel argument to true.
 */
using System;
using System.Runtime.InteropServices;

namespace MelmeRio.WebBrowser
{
	/// <summary>
	/// Older event sink interface of the WebBrowser control.
	/// </summary>
	[ComImport, Guid("EAB22AC2-30C1-11CF-A7EB-0000C05BAE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface DWebBrowserEvents
	{
		[DispId(100)]
		void RaiseBeforeNavigate(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel);

		[DispId(101)]
		void RaiseNavigateComplete(string url);

		[DispId(102)]
		void RaiseStatusTextChange(string text);

		[DispId(104)]
		void RaiseDownloadComplete();

		[DispId(105)]
		void RaiseCommandStateChange(int command, bool enable);

		[DispId(106)]
		void RaiseDownloadBegin();

		[DispId(107)]
		void RaiseNewWindow(object dispatch, ref bool cancel);

		[DispId(108)]
		void RaiseProgressChange(int progress, int progressMax);

		[DispId(112)]
		void RaisePropertyChange(string property);

		[DispId(113)]
		void RaiseTitleChange(string text);
	}
}
