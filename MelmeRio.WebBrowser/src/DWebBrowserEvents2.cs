/*
 * Declares the dispatch sink for the newer WebBrowser events, matched by DispId in the same way as
 * the older set. Several events carry the frame's dispatch object as pDisp, and a ref cancel lets
 * the handler veto the action.
 */
using System;
using System.Runtime.InteropServices;

namespace MelmeRio.WebBrowser
{
	/// <summary>
	/// Event sink interface of the WebBrowser control.
	/// </summary>
	[ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface DWebBrowserEvents2
	{
		[DispId(250)]
		void RaiseBeforeNavigate2(object pDisp, string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel);

		/// <summary>
		/// Both arguments are ref, so a handler can hand a dispatch object back through disp, as
		/// the tests check, as well as cancel.
		/// </summary>
		[DispId(251)]
		void RaiseNewWindow2(ref object disp, ref bool cancel);

		[DispId(252)]
		void RaiseNavigateComplete2(object pDisp, object url);

		[DispId(254)]
		void RaiseOnVisible(bool visible);

		[DispId(259)]
		void RaiseDocumentComplete(object pDisp, object url);

		[DispId(262)]
		void RaiseWindowSetResizable(bool resizable);

		[DispId(263)]
		void RaiseWindowClosing(bool childWindow, ref bool cancel);

		[DispId(264)]
		void RaiseWindowSetLeft(int left);

		[DispId(265)]
		void RaiseWindowSetTop(int top);

		[DispId(266)]
		void RaiseWindowSetWidth(int width);

		[DispId(267)]
		void RaiseWindowSetHeight(int height);

		[DispId(270)]
		void RaiseFileDownload(ref bool cancel);

		[DispId(271)]
		void RaiseNavigateError(object pDisp, string url, string targetFrameName, object statusCode, ref bool cancel);
	}
}
