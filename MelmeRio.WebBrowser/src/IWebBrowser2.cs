/*
 * Exposes the WebBrowser automation object through late-bound IDispatch. Every call is routed only
 * by its DispId, so each number must match the control's own member.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MelmeRio.WebBrowser
{
	/// <summary>
	/// Automation interface of the WebBrowser control, limited to the members this library uses.
	/// </summary>
	[ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IWebBrowser2
	{
		[DispId(100)]
		void GoBack();

		[DispId(101)]
		void GoForward();

		[DispId(102)]
		void GoHome();

		[DispId(103)]
		void GoSearch();

		[DispId(104)]
		void Navigate(string url, BrowserNavConstants flags, string targetFrame, object postData, object headers);

		/// <summary>
		/// Negative DispIds, here and on ReadyState, are standard dispatch ids shared across
		/// controls rather than ids specific to this interface.
		/// </summary>
		[DispId(-550)]
		void Refresh();

		[DispId(105)]
		void Refresh2(RefreshConstants level);

		[DispId(106)]
		void Stop();

		[DispId(200)]
		object Application { get; }

		[DispId(203)]
		object Document { get; }

		[DispId(211)]
		string LocationURL { get; }

		[DispId(212)]
		bool Busy { get; }

		[DispId(501)]
		CommandStatus QueryStatusWB(Command command);

		/// <summary>
		/// pvaIn carries the command's input; for the print dialog the tests expect a two-element
		/// array of header and footer text.
		/// </summary>
		[DispId(502)]
		void ExecWB(Command command, CommandOptions options, ref object pvaIn, ref object pvaOut);

		[DispId(-525)]
		WebBrowserReadyState ReadyState { get; }

		[DispId(552)]
		bool RegisterAsBrowser { get; set; }
	}
}
