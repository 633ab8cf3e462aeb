using System;
using System.Reflection;

namespace MelmeRio.WebBrowser
{
	/// <summary>
	/// The WebBrowser control hosting the browser's ActiveX control.
	/// </summary>
	public class WebBrowser : WebBrowserBase
	{
		/// <summary>
		/// HTML waiting to be written once about:blank has loaded.
		/// </summary>
		private string pendingText;

		/// <summary>
		/// Creates the control with the browser's CLSID.
		/// </summary>
		public WebBrowser()
			: base("8856f961-340a-11d0-a96b-00c04fd705a2")
		{
		}

		/// <summary>
		/// Gets the HTML of the loaded document, or shows the given HTML.
		/// </summary>
		public override string DocumentText
		{
			get
			{
				object document = this.Document;
				if (document == null)
					return string.Empty;
				object element = ReflectionHelper.CallProperty(document, "documentElement");
				if (element == null)
					return string.Empty;
				return (string)ReflectionHelper.CallProperty(element, "outerHTML");
			}
			set
			{
				this.Navigate("about:blank");
				pendingText = value;
			}
		}

		/// <summary>
		/// Writes pending HTML into the blank page before raising the event.
		/// </summary>
		public override void RaiseDocumentComplete(object pDisp, object url)
		{
			if (pendingText != null && "about:blank".Equals(url as string))
			{
				string text = pendingText;
				pendingText = null;
				object document = this.Document;
				Type type = document.GetType();
				type.InvokeMember("open", BindingFlags.InvokeMethod, null, document, null);
				type.InvokeMember("write", BindingFlags.InvokeMethod, null, document, new object[] { text });
				type.InvokeMember("close", BindingFlags.InvokeMethod, null, document, null);
			}
			base.RaiseDocumentComplete(pDisp, url);
		}
	}
}
