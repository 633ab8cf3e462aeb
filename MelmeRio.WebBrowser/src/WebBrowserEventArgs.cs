using System;
using System.ComponentModel;

namespace MelmeRio.WebBrowser
{
	public delegate void BeforeNavigateEventHandler(object sender, BeforeNavigateEventArgs e);
	public delegate void CommandStateChangeEventHandler(object sender, CommandStateChangeEventArgs e);
	public delegate void NavigateCompleteEventHandler(object sender, NavigateCompleteEventArgs e);
	public delegate void NewWindowEventHandler(object sender, NewWindowEventArgs e);
	public delegate void ProgressChangeEventHandler(object sender, ProgressChangeEventArgs e);
	public delegate void PropertyChangeEventHandler(object sender, PropertyChangeEventArgs e);
	public delegate void StatusTextChangeEventHandler(object sender, StatusTextChangeEventArgs e);
	public delegate void TitleChangeEventHandler(object sender, TitleChangeEventArgs e);
	public delegate void BeforeNavigate2EventHandler(object sender, BeforeNavigate2EventArgs e);
	public delegate void DocumentCompleteEventHandler(object sender, DocumentCompleteEventArgs e);
	public delegate void NavigateComplete2EventHandler(object sender, NavigateComplete2EventArgs e);
	public delegate void NavigateErrorEventHandler(object sender, NavigateErrorEventArgs e);
	public delegate void NewWindow2EventHandler(object sender, NewWindow2EventArgs e);
	public delegate void OnVisibleEventHandler(object sender, OnVisibleEventArgs e);
	public delegate void WindowClosingEventHandler(object sender, WindowClosingEventArgs e);
	public delegate void WindowSetHeightEventHandler(object sender, WindowSetHeightEventArgs e);
	public delegate void WindowSetLeftEventHandler(object sender, WindowSetLeftEventArgs e);
	public delegate void WindowSetResizableEventHandler(object sender, WindowSetResizableEventArgs e);
	public delegate void WindowSetTopEventHandler(object sender, WindowSetTopEventArgs e);
	public delegate void WindowSetWidthEventHandler(object sender, WindowSetWidthEventArgs e);

	/// <summary>
	/// Data for the BeforeNavigate event.
	/// </summary>
	public class BeforeNavigateEventArgs : CancelEventArgs
	{
		public BeforeNavigateEventArgs(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel)
			: base(cancel)
		{
			Url = url;
			Flags = flags;
			TargetFrameName = targetFrameName;
			PostData = postData;
			Headers = headers;
		}

		public string Url { get; }
		public int Flags { get; }
		public string TargetFrameName { get; }
		public object PostData { get; }
		public string Headers { get; }
	}

	/// <summary>
	/// Data for the CommandStateChange event.
	/// </summary>
	public class CommandStateChangeEventArgs : EventArgs
	{
		public CommandStateChangeEventArgs(int command, bool enable)
		{
			Command = command;
			Enable = enable;
		}

		public int Command { get; }
		public bool Enable { get; }
	}

	/// <summary>
	/// Data for the NavigateComplete event.
	/// </summary>
	public class NavigateCompleteEventArgs : EventArgs
	{
		public NavigateCompleteEventArgs(string url)
		{
			Url = url;
		}

		public string Url { get; }
	}

	/// <summary>
	/// Data for the NewWindow event.
	/// </summary>
	public class NewWindowEventArgs : CancelEventArgs
	{
		public NewWindowEventArgs(object dispatch, ref bool cancel)
			: base(cancel)
		{
			Dispatch = dispatch;
		}

		public object Dispatch { get; }
	}

	/// <summary>
	/// Data for the ProgressChange event.
	/// </summary>
	public class ProgressChangeEventArgs : EventArgs
	{
		public ProgressChangeEventArgs(int progress, int progressMax)
		{
			Progress = progress;
			ProgressMax = progressMax;
		}

		public int Progress { get; }
		public int ProgressMax { get; }
	}

	/// <summary>
	/// Data for the PropertyChange event.
	/// </summary>
	public class PropertyChangeEventArgs : EventArgs
	{
		public PropertyChangeEventArgs(string property)
		{
			Property = property;
		}

		public string Property { get; }
	}

	/// <summary>
	/// Data for the StatusTextChange event.
	/// </summary>
	public class StatusTextChangeEventArgs : EventArgs
	{
		public StatusTextChangeEventArgs(string text)
		{
			Text = text;
		}

		public string Text { get; }
	}

	/// <summary>
	/// Data for the TitleChange event.
	/// </summary>
	public class TitleChangeEventArgs : EventArgs
	{
		public TitleChangeEventArgs(string text)
		{
			Text = text;
		}

		public string Text { get; }
	}

	/// <summary>
	/// Data for the BeforeNavigate2 event.
	/// </summary>
	public class BeforeNavigate2EventArgs : CancelEventArgs
	{
		public BeforeNavigate2EventArgs(object pDisp, string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel)
			: base(cancel)
		{
			Dispatch = pDisp;
			Url = url;
			Flags = flags;
			TargetFrameName = targetFrameName;
			PostData = postData;
			Headers = headers;
		}

		public object Dispatch { get; }
		public string Url { get; }
		public int Flags { get; }
		public string TargetFrameName { get; }
		public object PostData { get; }
		public string Headers { get; }
	}

	/// <summary>
	/// Data for the DocumentComplete event.
	/// </summary>
	public class DocumentCompleteEventArgs : EventArgs
	{
		public DocumentCompleteEventArgs(object pDisp, object url)
		{
			Dispatch = pDisp;
			Url = url;
		}

		public object Dispatch { get; }
		public object Url { get; }
	}

	/// <summary>
	/// Data for the NavigateComplete2 event.
	/// </summary>
	public class NavigateComplete2EventArgs : EventArgs
	{
		public NavigateComplete2EventArgs(object pDisp, object url)
		{
			Dispatch = pDisp;
			Url = url;
		}

		public object Dispatch { get; }
		public object Url { get; }
	}

	/// <summary>
	/// Data for the NavigateError event.
	/// </summary>
	public class NavigateErrorEventArgs : CancelEventArgs
	{
		public NavigateErrorEventArgs(object pDisp, string url, string targetFrameName, object statusCode, ref bool cancel)
			: base(cancel)
		{
			Dispatch = pDisp;
			Url = url;
			TargetFrameName = targetFrameName;
			StatusCode = statusCode;
		}

		public object Dispatch { get; }
		public string Url { get; }
		public string TargetFrameName { get; }
		public object StatusCode { get; }
	}

	/// <summary>
	/// Data for the NewWindow2 event. A handler may set Dispatch to the browser that hosts the new window.
	/// </summary>
	public class NewWindow2EventArgs : CancelEventArgs
	{
		public NewWindow2EventArgs(ref object disp, ref bool cancel)
			: base(cancel)
		{
			Dispatch = disp;
		}

		public object Dispatch { get; set; }
	}

	/// <summary>
	/// Data for the OnVisible event.
	/// </summary>
	public class OnVisibleEventArgs : EventArgs
	{
		public OnVisibleEventArgs(bool visible)
		{
			Visible = visible;
		}

		public bool Visible { get; }
	}

	/// <summary>
	/// Data for the WindowClosing event.
	/// </summary>
	public class WindowClosingEventArgs : CancelEventArgs
	{
		public WindowClosingEventArgs(bool childWindow, ref bool cancel)
			: base(cancel)
		{
			ChildWindow = childWindow;
		}

		public bool ChildWindow { get; }
	}

	/// <summary>
	/// Data for the WindowSetHeight event.
	/// </summary>
	public class WindowSetHeightEventArgs : EventArgs
	{
		public WindowSetHeightEventArgs(int height)
		{
			Height = height;
		}

		public int Height { get; }
	}

	/// <summary>
	/// Data for the WindowSetLeft event.
	/// </summary>
	public class WindowSetLeftEventArgs : EventArgs
	{
		public WindowSetLeftEventArgs(int left)
		{
			Left = left;
		}

		public int Left { get; }
	}

	/// <summary>
	/// Data for the WindowSetResizable event.
	/// </summary>
	public class WindowSetResizableEventArgs : EventArgs
	{
		public WindowSetResizableEventArgs(bool resizable)
		{
			Resizable = resizable;
		}

		public bool Resizable { get; }
	}

	/// <summary>
	/// Data for the WindowSetTop event.
	/// </summary>
	public class WindowSetTopEventArgs : EventArgs
	{
		public WindowSetTopEventArgs(int top)
		{
			Top = top;
		}

		public int Top { get; }
	}

	/// <summary>
	/// Data for the WindowSetWidth event.
	/// </summary>
	public class WindowSetWidthEventArgs : EventArgs
	{
		public WindowSetWidthEventArgs(int width)
		{
			Width = width;
		}

		public int Width { get; }
	}
}
