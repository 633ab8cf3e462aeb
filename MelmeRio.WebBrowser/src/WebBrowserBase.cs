using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace MelmeRio.WebBrowser
{
	/// <summary>
	/// Wraps up the web browser as a proper control
	/// </summary>
	public abstract class WebBrowserBase : AxHost, IWebBrowser2, DWebBrowserEvents2, DWebBrowserEvents
	{
		/// <summary>
		/// Each event has a private delegate field with explicit add and remove accessors. The
		/// Raise methods check these fields for null, so an event with no subscribers costs only
		/// that check.
		/// </summary>
		private BeforeNavigateEventHandler beforeNavigateEvent;
		private CommandStateChangeEventHandler commandStateChangeEvent;
		private EventHandler downloadBeginEvent;
		private EventHandler downloadCompleteEvent;
		private NavigateCompleteEventHandler navigateCompleteEvent;
		private NewWindowEventHandler newWindowEvent;
		private ProgressChangeEventHandler progressChangeEvent;
		private PropertyChangeEventHandler propertyChangeEvent;
		private StatusTextChangeEventHandler statusTextChangeEvent;
		private TitleChangeEventHandler titleChangeEvent;

		/// <summary>
		/// These fields belong to the DWebBrowserEvents2 interface. The fields above belong to the
		/// older DWebBrowserEvents interface, and both sets are connected in CreateSink.
		/// </summary>
		private BeforeNavigate2EventHandler beforeNavigate2Event;
		private DocumentCompleteEventHandler documentComplete;
		private System.ComponentModel.CancelEventHandler fileDownloadEvent;
		private NavigateComplete2EventHandler navigateComplete2Event;
		private NavigateErrorEventHandler navigateErrorEvent;
		private NewWindow2EventHandler newWindowEvent2;
		private OnVisibleEventHandler onVisibleEvent;
		private WindowClosingEventHandler windowClosingEvent;
		private WindowSetHeightEventHandler windowSetHeightEvent;
		private WindowSetLeftEventHandler windowSetLeftEvent;
		private WindowSetResizableEventHandler windowSetResizableEvent;
		private WindowSetTopEventHandler windowSetTopEvent;
		private WindowSetWidthEventHandler windowSetWidthEvent;

		/// <summary>
		/// Cached from CommandStateChange notifications instead of queried from the browser, so
		/// they only hold correct values once the browser has sent them.
		/// </summary>
		private bool canGoBack;
		private bool canGoForward;
		private AxHost.ConnectionPointCookie cookie;
		private AxHost.ConnectionPointCookie cookie2;

		#region Properties

		/// <summary>
		/// Gets or sets the raw HTML of the current page.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public abstract string DocumentText { get; set; }

		#endregion

		#region Events

		/// <summary>
		/// Occurs when a new hyperlink is being navigated to in this
		/// WebBrowser control.
		/// </summary>
		public event BeforeNavigateEventHandler BeforeNavigate
		{
			add { beforeNavigateEvent += value; }
			remove { beforeNavigateEvent -= value; }
		}

		/// <summary>
		/// Occurs when a command of the WebBrowser control is enabled or disabled.
		/// </summary>
		public event CommandStateChangeEventHandler CommandStateChange
		{
			add { commandStateChangeEvent += value; }
			remove { commandStateChangeEvent -= value; }
		}

		/// <summary>
		/// Occurs when a navigation operation begins.
		/// </summary>
		public event EventHandler DownloadBegin
		{
			add { downloadBeginEvent += value; }
			remove { downloadBeginEvent -= value; }
		}

		/// <summary>
		/// Occurs when a document is finished downloading.
		/// </summary>
		public event EventHandler DownloadComplete
		{
			add { downloadCompleteEvent += value; }
			remove { downloadCompleteEvent -= value; }
		}

		/// <summary>
		/// Occurs when the WebBrowser has successfully navigated to a new hyperlink.
		/// </summary>
		public event NavigateCompleteEventHandler NavigateComplete
		{
			add { navigateCompleteEvent += value; }
			remove { navigateCompleteEvent -= value; }
		}

		/// <summary>
		/// Occurs when a new hyperlink is being navigated to in a new window.
		/// </summary>
		public event NewWindowEventHandler NewWindow
		{
			add { newWindowEvent += value; }
			remove { newWindowEvent -= value; }
		}

		/// <summary>
		/// Occurs when the progress of a download operation is updated.
		/// </summary>
		public event ProgressChangeEventHandler ProgressChange
		{
			add { progressChangeEvent += value; }
			remove { progressChangeEvent -= value; }
		}

		/// <summary>
		/// Occurs when a property of the WebBrowser control changes.
		/// </summary>
		public event PropertyChangeEventHandler PropertyChange
		{
			add { propertyChangeEvent += value; }
			remove { propertyChangeEvent -= value; }
		}

		/// <summary>
		/// Occurs when the status text has changed.
		/// </summary>
		public event StatusTextChangeEventHandler StatusTextChange
		{
			add { statusTextChangeEvent += value; }
			remove { statusTextChangeEvent -= value; }
		}

		/// <summary>
		/// Occurs when the document title has changed.
		/// </summary>
		public event TitleChangeEventHandler TitleChange
		{
			add { titleChangeEvent += value; }
			remove { titleChangeEvent -= value; }
		}

		/// <summary>
		/// Occurs before navigation to a frame or document.
		/// </summary>
		public event BeforeNavigate2EventHandler BeforeNavigate2
		{
			add { beforeNavigate2Event += value; }
			remove { beforeNavigate2Event -= value; }
		}

		/// <summary>
		/// Occurs when a navigation is complete.
		/// </summary>
		public event DocumentCompleteEventHandler DocumentComplete
		{
			add { documentComplete += value; }
			remove { documentComplete -= value; }
		}

		/// <summary>
		/// Occurs when a file is about to downloaded.
		/// </summary>
		public event CancelEventHandler FileDownload
		{
			add { fileDownloadEvent += value; }
			remove { fileDownloadEvent -= value; }
		}

		/// <summary>
		/// Occurs after navigation to a document, either frame or top-level.
		/// </summary>
		public event NavigateComplete2EventHandler NavigateComplete2
		{
			add { navigateComplete2Event += value; }
			remove { navigateComplete2Event -= value; }
		}

		/// <summary>
		/// Occurs when navigation is canceled.
		/// </summary>
		public event NavigateErrorEventHandler NavigateError
		{
			add { navigateErrorEvent += value; }
			remove { navigateErrorEvent -= value; }
		}

		/// <summary>
		/// Occurs when a child window is being created.
		/// </summary>
		public event NewWindow2EventHandler NewWindow2
		{
			add { newWindowEvent2 += value; }
			remove { newWindowEvent2 -= value; }
		}

		/// <summary>
		/// Used to notify the embedding container that the document (and containing frameset if any) are visible.
		/// </summary>
		public event OnVisibleEventHandler OnVisible
		{
			add { onVisibleEvent += value; }
			remove { onVisibleEvent -= value; }
		}

		/// <summary>
		/// Notifies of the closure of the WebBrowser control's window.
		/// </summary>
		public event WindowClosingEventHandler WindowClosing
		{
			add { windowClosingEvent += value; }
			remove { windowClosingEvent -= value; }
		}

		/// <summary>
		/// Used by the embedding container to set its height in accordance with the 
		/// WebBrowser object's request.
		/// </summary>
		public event WindowSetHeightEventHandler WindowSetHeight
		{
			add { windowSetHeightEvent += value; }
			remove { windowSetHeightEvent -= value; }
		}

		/// <summary>
		/// Used by the embedding container to set its left coordinate in accordance with 
		/// the WebBrowser object's specifications.
		/// </summary>
		public event WindowSetLeftEventHandler WindowSetLeft
		{
			add { windowSetLeftEvent += value; }
			remove { windowSetLeftEvent -= value; }
		}

		/// <summary>
		/// Used by the embedding to set its resizable state in accordance 
		/// with the WebBrowser object's specifications.
		/// </summary>
		public event WindowSetResizableEventHandler WindowSetResizable
		{
			add { windowSetResizableEvent += value; }
			remove { windowSetResizableEvent -= value; }
		}

		/// <summary>
		/// Used by the embedding container to set its top coordinate in accordance 
		/// with the WebBrowser object's specifications.
		/// </summary>
		public event WindowSetTopEventHandler WindowSetTop
		{
			add { windowSetTopEvent += value; }
			remove { windowSetTopEvent -= value; }
		}

		/// <summary>
		/// Used by the embedding container to set its width in accordance with 
		/// the WebBrowser object's specifications.
		/// </summary>
		public event WindowSetWidthEventHandler WindowSetWidth
		{
			add { windowSetWidthEvent += value; }
			remove { windowSetWidthEvent -= value; }
		}

		#endregion

		#region Navigation and Message Handling Properties and Methods

		/// <summary>
		/// Gets a value indicating whether the browser can navigate back.
		/// </summary>
		[Browsable(false)]
		public virtual bool CanGoBack
		{
			get
			{
				return canGoBack;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the browser can navigate forward.
		/// </summary>
		[Browsable(false)]
		public virtual bool CanGoForward
		{
			get
			{
				return canGoForward;
			}
		}

		/// <summary>
		/// Gets the title of the current document
		/// </summary>
		[Browsable(false)]
		public virtual string DocumentTitle
		{
			get
			{
				// Document is null until a page has been loaded. In that case the title is an
				// empty string instead of an exception.
				if (this.Document != null)
					return ReflectionHelper.CallProperty(this.Document, "title").ToString();
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// Navigates backwards one item in the history list.
		/// </summary>
		public virtual void GoBack()
		{
			// GetOcx is null until the ActiveX control has been created and after it is destroyed.
			// Calling before the handle exists throws InvalidActiveXStateException instead of a
			// null cast. Every wrapper below follows this pattern.
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("GoBack", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).GoBack();
		}

		/// <summary>
		/// Navigates forward one item in the history list.
		/// </summary>
		public virtual void GoForward()
		{
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("GoForward", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).GoForward();
		}

		/// <summary>
		/// Displays the page that is currently defined as the user's home page in 
		/// the WebBrowser control
		/// </summary>
		public virtual void GoHome()
		{
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("GoHome", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).GoHome();
		}

		/// <summary>
		/// Displays the page that is currently defined as the user's search page 
		/// in the WebBrowser control.
		/// </summary>
		public virtual void GoSearch()
		{
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("GoSearch", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).GoSearch();
		}

		/// <summary>
		/// Navigates to the URL specified.
		/// </summary>
		/// <param name="url">The URL to navigate to.</param>
		public virtual void Navigate(string url)
		{
			this.Navigate(url, BrowserNavConstants.Default, null, null, null);
		}

		/// <overloads>Navigates to the URL specified.</overloads>
		/// <summary>
		/// Navigates the WebBrowser control to the specified URL.
		/// </summary>
		/// <param name="url">The URL to navigate to.</param>
		/// <param name="flags">Navigation options</param>
		public virtual void Navigate(string url, BrowserNavConstants flags)
		{
			this.Navigate(url, flags, null, null, null);
		}

		/// <summary>
		/// Navigates the WebBrowser control to the specified resource.
		/// </summary>
		/// <param name="url">The URL to navigate to.</param>
		/// <param name="flags">Navigation options</param>
		/// <param name="targetFrame">The target frame inwhich to display the results.</param>
		public virtual void Navigate(string url, BrowserNavConstants flags, string targetFrame)
		{
			this.Navigate(url, flags, targetFrame, null, null);
		}

		/// <summary>
		/// Navigates the WebBrowser control to the specified resource.
		/// </summary>
		/// <param name="url">The URL to navigate to.</param>
		/// <param name="flags">Navigation options</param>
		/// <param name="targetFrame">The target frame inwhich to display the results.</param>
		/// <param name="postData">POST data to post to the resource</param>
		public virtual void Navigate(string url, BrowserNavConstants flags, string targetFrame, object postData)
		{
			this.Navigate(url, flags, targetFrame, postData, null);
		}

		/// <summary>
		/// Navigates the WebBrowser control to the specified resource with the specified http headers.
		/// </summary>
		/// <param name="url">The URL to navigate to.</param>
		/// <param name="flags">Navigation options</param>
		/// <param name="targetFrame">The target frame inwhich to display the results.</param>
		/// <param name="postData">POST data to post to the resource</param>
		/// <param name="headers">headers to post to the server</param>
		public virtual void Navigate(string url, BrowserNavConstants flags, string targetFrame, object postData, object headers)
		{
			// Every Navigate overload ends here, so this is the one place where navigation reaches
			// the browser. The shorter overloads pass null for targetFrame, postData and headers.
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("Navigate", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).Navigate(url, flags, targetFrame, postData, headers);
		}

		/// <summary>
		/// Reloads the current document.
		/// </summary>
		public override void Refresh()
		{
			// This overrides Control.Refresh. Calling Refresh on the control reloads the document
			// instead of only repainting it, and it throws if the browser is not yet created.
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("Refresh", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).Refresh();
		}

		/// <overloads>Reloads the current document.</overloads>
		/// <summary>
		/// Reloads the current document with the refresh level specified
		/// </summary>
		/// <param name="level">Refresh option</param>
		public virtual void Refresh2(RefreshConstants level)
		{
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("Refresh2", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).Refresh2(level);
		}

		/// <summary>
		/// Cancels any pending navigation.
		/// </summary>
		public virtual void Stop()
		{
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("Stop", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).Stop();
		}

		/// <summary>
		/// Gets the current URL.
		/// </summary>
		[Browsable(false)]
		public virtual string LocationURL
		{
			get
			{
				if (this.GetOcx() == null)
				{
					throw new AxHost.InvalidActiveXStateException("LocationURL", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ((IWebBrowser2)(this.GetOcx())).LocationURL;
			}
		}
		#endregion

		#region Miscellaneous Properties and Methods

		/// <summary>
		/// Gets the automation object of the WebBrowser or the automation 
		/// object of the document contained in the WebBrowser.
		/// </summary>
		[Browsable(false)]
		public virtual object Application
		{
			get
			{
				if (this.GetOcx() == null)
				{
					throw new AxHost.InvalidActiveXStateException("Application", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ((IWebBrowser2)(this.GetOcx())).Application;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the WebBrowser is 
		/// currently busy navigating or downloading an item.
		/// </summary>
		[Browsable(false)]
		public virtual bool Busy
		{
			get
			{
				if (this.GetOcx() == null)
				{
					throw new AxHost.InvalidActiveXStateException("Busy", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ((IWebBrowser2)(this.GetOcx())).Busy;
			}
		}

		/// <summary>
		/// Gets the automation object of the document currently loaded in the WebBrowser.
		/// </summary>
		[Browsable(false)]
		public virtual object Document
		{
			get
			{
				if (this.GetOcx() == null)
				{
					throw new AxHost.InvalidActiveXStateException("Document", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ((IWebBrowser2)(this.GetOcx())).Document;
			}
		}

		/// <overloads>Executes a command on a currently loaded document.</overloads>
		/// <summary>
		/// Executes a command on a currently loaded document.
		/// </summary>
		/// <param name="command">The command to execute</param>
		public virtual void ExecWB(Command command)
		{
			// A shared placeholder is passed as both in and out arguments for commands that take
			// none. Its contents after the call are ignored.
			object dummy = string.Empty;
			this.ExecWB(command, CommandOptions.DoDefault, ref dummy, ref dummy);
		}

		/// <summary>
		/// Executes a command on a currently loaded document.
		/// </summary>
		/// <param name="command">The command to execute</param>
		/// <param name="options">How to execute the command</param>
		public virtual void ExecWB(Command command, CommandOptions options)
		{
			object dummy = string.Empty;
			this.ExecWB(command, options, ref dummy, ref dummy);
		}

		/// <summary>
		/// Executes a command on a currently loaded document with a single input argument
		/// </summary>
		/// <param name="command">The command to execute</param>
		/// <param name="options">How to execute the command</param>
		/// <param name="pvaIn">Input arguments</param>
		public virtual void ExecWB(Command command, CommandOptions options, ref object pvaIn)
		{
			object dummy = string.Empty;
			// Only the output is a placeholder here. pvaIn is passed by reference and may be
			// changed by the command.
			this.ExecWB(command, options, ref pvaIn, ref dummy);
		}

		/// <summary>
		/// Executes a command on a currently loaded document with a single 
		/// input and a single output argument.
		/// </summary>
		/// <param name="command">The command to execute</param>
		/// <param name="options">How to execute the command</param>
		/// <param name="pvaIn">Input arguments</param>
		/// <param name="pvaOut">Output arguments</param>
		public virtual void ExecWB(Command command, CommandOptions options, ref object pvaIn, ref object pvaOut)
		{
			// All ExecWB overloads and the print and dialog helpers end here. They all need a live
			// browser object.
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("ExecWB", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			((IWebBrowser2)(this.GetOcx())).ExecWB(command, options, ref pvaIn, ref pvaOut);
		}

		/// <summary>
		/// Determines if a command is supported.
		/// </summary>
		/// <param name="command">Command to query</param>
		/// <returns>Value indicating support of command</returns>
		public virtual CommandStatus QueryStatusWB(Command command)
		{
			if (this.GetOcx() == null)
			{
				throw new AxHost.InvalidActiveXStateException("QueryStatusWB", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The returned flags show whether the command is supported and enabled. Check them
			// before calling ExecWB to avoid a COM error on unsupported commands.
			return ((IWebBrowser2)(this.GetOcx())).QueryStatusWB(command);
		}

		/// <summary>
		/// Gets the ready state of the WebBrowser.
		/// </summary>
		[Browsable(false)]
		public virtual WebBrowserReadyState ReadyState
		{
			get
			{
				if (this.GetOcx() == null)
				{
					// This getter reports MethodInvoke as the invoke kind, where the other getters
					// report PropertyGet.
					throw new AxHost.InvalidActiveXStateException("ReadyState", AxHost.ActiveXInvokeKind.MethodInvoke);
				}
				return ((IWebBrowser2)(this.GetOcx())).ReadyState;
			}
		}

		/// <summary>
		/// Sets or gets a value indicating whether or not to register as a drop target for OLE drag and drop when hosting a document.
		/// </summary>
		/// <remarks>
		/// This behavior may change in future versions. Currently this value
		/// defaults to false for compatibility reasons. 
		/// Set this property to true in order to permit drag-and-drop when 
		/// using an editing component on this webbrowser.
		/// </remarks>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool RegisterAsBrowser
		{
			get
			{
				if (this.GetOcx() == null)
				{
					throw new AxHost.InvalidActiveXStateException("RegisterAsBrowser", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ((IWebBrowser2)(this.GetOcx())).RegisterAsBrowser;
			}
			set
			{
				// The same created-control check applies to both reading and setting this
				// property.
				if (this.GetOcx() == null)
				{
					throw new AxHost.InvalidActiveXStateException("RegisterAsBrowser", AxHost.ActiveXInvokeKind.PropertySet);
				}
				((IWebBrowser2)(this.GetOcx())).RegisterAsBrowser = value;
			}
		}

		/// <summary>
		/// Saves ActiveX control state
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new AxHost.State OcxState
		{
			get
			{
				// The property is declared again only to hide it from designer serialization.
				// Reading and writing go straight to AxHost.
				return base.OcxState;
			}
			set
			{
				base.OcxState = value;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance with the specified guid.
		/// </summary>
		/// <param name="guid">The guid of the underlying Web Browser control.</param>
		public WebBrowserBase(string guid)
			: base(guid)
		{
		}

		#endregion

		#region AxHost Overloads

		/// <summary>
		/// Browser is an ActiveX control so we have to override this method.
		/// </summary>
		protected override void CreateSink()
		{
			// Two connection points are opened, one for the older event interface and one for
			// DWebBrowserEvents2. This object implements both, so the browser calls straight into
			// the Raise methods. Without these sinks no event in this class would ever fire.
			cookie = new ConnectionPointCookie(this.GetOcx(), this, typeof(DWebBrowserEvents));
			cookie2 = new ConnectionPointCookie(this.GetOcx(), this, typeof(DWebBrowserEvents2));
		}

		/// <summary>
		/// Browser is an ActiveX control so we have to override this method.
		/// </summary>
		protected override void DetachSink()
		{
			// Both cookies are disconnected so the browser holds no references to this control
			// after the sink is detached. CreateSink must have run first, or these fields are
			// null.
			cookie.Disconnect();
			cookie2.Disconnect();
		}

		#endregion

		#region DWebBrowserEvents Members

		/// <summary> 
		/// This method will be called to give you a chance to cancel the 
		/// navigation to the requested object. 
		/// </summary>
		/// <param name="url">URL to navigate to.</param>
		/// <param name="flags">Flags for the the navigation.</param>
		/// <param name="targetFrameName">Name of the target frame.</param>
		/// <param name="postData">Data posted to the target (POST)</param>
		/// <param name="headers">HTTP Headers for the request</param>
		/// <param name="cancel">Determines whether the operation should be cancelled</param>
		public virtual void RaiseBeforeNavigate(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel)
		{
			if (beforeNavigateEvent != null)
			{
				// The event args take postData and cancel by reference. Handlers can change the
				// post data, and the cancel flag is read back from the args after all handlers
				// have run.
				BeforeNavigateEventArgs e = new BeforeNavigateEventArgs(url, flags, targetFrameName, ref postData, headers, ref cancel);
				beforeNavigateEvent(this, e);
				// Copying e.Cancel back into the ref parameter is what passes a handler's veto on
				// to the browser. Without it, a cancelled navigation would still go ahead. With
				// several handlers, the value left by the last one wins.
				cancel = e.Cancel;
			}
		}

		/// <summary>
		/// Occurs when specific commands are enabled or disabled. 
		/// </summary>
		/// <param name="command">Contains the CmdID of the command that has changed.</param>
		/// <param name="enable">True if the command is enabled; false if the command is disabled.</param>
		public virtual void RaiseCommandStateChange(int command, bool enable)
		{
			if (commandStateChangeEvent != null)
			{
				CommandStateChangeEventArgs e = new CommandStateChangeEventArgs(command, enable);
				commandStateChangeEvent(this, e);
			}
			// The history flags are updated whether or not anyone handles the event. CanGoBack and
			// CanGoForward rely on this. Both start false and change only when the browser reports
			// a command-state change for the Back or Forward command ID.
			if ((int)CommandStateChangeConstants.Forward == command)
				canGoForward = enable;
			if ((int)CommandStateChangeConstants.Back == command)
				canGoBack = enable;
		}

		/// <summary> 
		/// Occurs after a navigation to a link has begun. 
		/// </summary>
		public virtual void RaiseDownloadBegin()
		{
			// A new EventArgs is created for each call. No data is passed with it.
			if (downloadBeginEvent != null)
				downloadBeginEvent(this, new EventArgs());
		}

		/// <summary> 
		/// Occurs when a navigation operation is completed or stopped
		/// </summary>
		public virtual void RaiseDownloadComplete()
		{
			if (downloadCompleteEvent != null)
				downloadCompleteEvent(this, new EventArgs());

		}

		/// <summary> 
		/// Occurs when a navigation is complete. 
		/// </summary>
		/// <param name="url">URL that has completed navigation.</param>
		public virtual void RaiseNavigateComplete(string url)
		{
			if (navigateCompleteEvent != null)
			{
				NavigateCompleteEventArgs e = new NavigateCompleteEventArgs(url);
				navigateCompleteEvent(this, e);
			}
		}

		/// <summary> 
		/// The event will be called when a new window is about to open. 
		/// </summary>
		/// <param name="cancel">True if the new window should be cancelled; false if the new window will be shown.</param>
		public virtual void RaiseNewWindow(object dispatch, ref bool cancel)
		{
			if (newWindowEvent != null)
			{
				// Only the cancel decision is passed back from this older event. The dispatch
				// argument goes to handlers but is never returned.
				NewWindowEventArgs e = new NewWindowEventArgs(dispatch, ref cancel);
				newWindowEvent(this, e);
				cancel = e.Cancel;
			}

		}
		/// <summary>
		/// Occurs when download progress is updated.
		/// </summary>
		/// <param name="progress">The amount of the current download that has been completed, or -1 to indicate that the downloader has finished downloading.</param>
		/// <param name="progressMax">The total number of bytes to be downloaded.</param>
		public virtual void RaiseProgressChange(int progress, int progressMax)
		{
			// The progress value may be -1 once downloading has finished, so a percentage must not
			// be computed from it without checking. For example, 50 of 200 gives 25%, but -1 gives
			// a negative value.
			if (progressChangeEvent != null)
			{
				ProgressChangeEventArgs e = new ProgressChangeEventArgs(progress, progressMax);
				progressChangeEvent(this, e);
			}
		}
		/// <summary>
		/// Occurs when the value of a property on a document hosted by the WebBrowser control has changed.
		/// </summary>
		/// <param name="property">Property that changed. Will be a blank string if it is unknown that a property has changed.</param>
		public virtual void RaisePropertyChange(string property)
		{
			// The property name may be an empty string when it is not known which property
			// changed.
			if (propertyChangeEvent != null)
			{
				PropertyChangeEventArgs e = new PropertyChangeEventArgs(property);
				propertyChangeEvent(this, e);
			}
		}
		/// <summary> 
		/// Occurs when the status text has changed.
		/// </summary>
		/// <param name="text">New status text.</param>
		public virtual void RaiseStatusTextChange(string text)
		{
			if (statusTextChangeEvent != null)
			{
				StatusTextChangeEventArgs e = new StatusTextChangeEventArgs(text);
				statusTextChangeEvent(this, e);
			}
		}
		/// <summary> 
		/// Occurs when the document title has changed.
		/// </summary>
		/// <param name="text">New document text.</param>
		public virtual void RaiseTitleChange(string text)
		{
			if (titleChangeEvent != null)
			{
				TitleChangeEventArgs e = new TitleChangeEventArgs(text);
				titleChangeEvent(this, e);
			}
		}
		#endregion

		#region DWebBrowserEvents2 Members

		/// <summary> 
		/// This method will be called to give you a chance to cancel the 
		/// navigation to the requested object. 
		/// </summary>
		/// <param name="pDisp">Application object of the WebBrowser control.</param>
		/// <param name="url">URL to navigate to.</param>
		/// <param name="flags">Flags for the the navigation.</param>
		/// <param name="targetFrameName">Name of the target frame.</param>
		/// <param name="postData">Data posted to the target (POST)</param>
		/// <param name="headers">HTTP Headers for the request</param>
		/// <param name="cancel">Determines whether the operation should be cancelled</param>
		public virtual void RaiseBeforeNavigate2(object pDisp, string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel)
		{
			if (this.beforeNavigate2Event != null)
			{
				// BeforeNavigate2 fires for frames as well as for the top-level document. pDisp
				// tells them apart, and the cancel result is returned the same way as in
				// BeforeNavigate.
				BeforeNavigate2EventArgs e = new BeforeNavigate2EventArgs(pDisp, url, flags, targetFrameName, ref postData, headers, ref cancel);
				beforeNavigate2Event(this, e);
				cancel = e.Cancel;
			}
		}

		/// <summary> 
		/// Occurs when the document has been completely loaded and initialized. 
		/// </summary>
		/// <param name="pDisp">Application object of the WebBrowser control.</param>
		/// <param name="url">URL of the completed navigation.</param>
		public virtual void RaiseDocumentComplete(object pDisp, object url)
		{
			if (documentComplete != null)
			{
				DocumentCompleteEventArgs e = new DocumentCompleteEventArgs(pDisp, url);
				documentComplete(this, e);
			}
		}

		/// <summary> 
		/// Occurs when a file is about to be downloaded from the Internet.
		/// </summary>
		/// <param name="cancel">true if the event was canceled (the download will not occur)</param>
		public virtual void RaiseFileDownload(ref bool cancel)
		{
			if (fileDownloadEvent != null)
			{
				// CancelEventArgs starts with the incoming cancel value. If the browser already
				// asks for cancellation, it stays cancelled unless a handler clears it.
				CancelEventArgs e = new CancelEventArgs(cancel);
				fileDownloadEvent(this, e);
				// The browser reads the result from this ref parameter, so a handler can block a
				// file download by setting Cancel.
				cancel = e.Cancel;
			}
		}

		/// <summary>
		/// Occurs after navigation to a link is completed. 
		/// </summary>
		/// <param name="pDisp">Application object of the WebBrowser control.</param>
		/// <param name="url">URL navigated to.</param>
		public virtual void RaiseNavigateComplete2(object pDisp, object url)
		{
			if (this.navigateComplete2Event != null)
			{
				NavigateComplete2EventArgs e = new NavigateComplete2EventArgs(pDisp, url);
				this.navigateComplete2Event(this, e);
			}
		}

		/// <summary> 
		/// Occurs when an attempt to navigate to a URL fails. 
		/// </summary>
		/// <param name="pDisp">Application object of the WebBrowser control.</param>
		/// <param name="url">URL for the navigation.</param>
		/// <param name="targetFrameName">Name of the target frame.</param>
		/// <param name="statusCode">Status code.</param>
		/// <param name="cancel">Determines whether the operation should be cancelled</param>
		public virtual void RaiseNavigateError(object pDisp, string url, string targetFrameName, object statusCode, ref bool cancel)
		{
			if (this.navigateErrorEvent != null)
			{
				// The args take cancel by reference, and the result is read back below. A handler
				// can suppress the browser's own error handling by setting Cancel.
				NavigateErrorEventArgs e = new NavigateErrorEventArgs(pDisp, url, targetFrameName, statusCode, ref cancel);

				this.navigateErrorEvent(this, e);
				cancel = e.Cancel;
			}
		}

		/// <summary> 
		/// Occurs when a new window is to be created. 
		/// </summary>
		/// <param name="disp">Application object of the WebBrowser control.</param>
		/// <param name="cancel">true if the event was canceled (the new window should not be shown); otherwise, false.</param>
		public virtual void RaiseNewWindow2(ref object disp, ref bool cancel)
		{
			if (this.newWindowEvent2 != null)
			{
				// Handlers may put their own browser object into Dispatch so the new window opens
				// in a host of their choosing. Both cancel and disp are copied back so the browser
				// sees the choice.
				NewWindow2EventArgs e = new NewWindow2EventArgs(ref disp, ref cancel);
				this.newWindowEvent2(this, e);
				cancel = e.Cancel;
				// The dispatch value is written back after cancel. A handler that cancels and also
				// sets a dispatch object still has both values returned.
				disp = e.Dispatch;
			}
		}

		/// <summary>
		/// Notifies the embedding container that the document (and containing frameset if any) are visible.
		/// </summary>
		public virtual void RaiseOnVisible(bool visible)
		{
			if (this.onVisibleEvent != null)
			{
				OnVisibleEventArgs e = new OnVisibleEventArgs(visible);
				onVisibleEvent(this, e);
			}
		}

		/// <summary> 
		/// Occurs when the WebBrowser control's window is to be closed. 
		/// </summary>
		/// <param name="childWindow">true to close the current Web browser window; false to close the Web browser window indicated by the container application.</param>
		/// <param name="cancel">true if the element or tab should not be closed; otherwise, false.</param>
		public virtual void RaiseWindowClosing(bool childWindow, ref bool cancel)
		{
			if (this.windowClosingEvent != null)
			{
				// Setting Cancel keeps the window open. The value is returned to the browser
				// through the ref parameter.
				WindowClosingEventArgs e = new WindowClosingEventArgs(childWindow, ref cancel);
				this.windowClosingEvent(this, e);
				cancel = e.Cancel;
			}
		}

		/// <summary> 
		/// Notifies container to resize the WebBrowser object to the specified height.
		/// </summary>
		/// <param name="height">Height of the WebBrowser.</param>
		public virtual void RaiseWindowSetHeight(int height)
		{
			if (this.windowSetHeightEvent != null)
			{
				WindowSetHeightEventArgs e = new WindowSetHeightEventArgs(height);
				this.windowSetHeightEvent(this, e);
			}
		}

		/// <summary>
		/// Notifies container to move the WebBrowser object to the specified left coordinate.
		/// </summary>
		public virtual void RaiseWindowSetLeft(int left)
		{
			if (this.windowSetLeftEvent != null)
			{
				WindowSetLeftEventArgs e = new WindowSetLeftEventArgs(left);
				this.windowSetLeftEvent(this, e);
			}
		}
		/// <summary>
		/// Notifies container to set the resizable property of the WebBrowser.
		/// </summary>
		public virtual void RaiseWindowSetResizable(bool resizable)
		{
			if (this.windowSetResizableEvent != null)
			{
				WindowSetResizableEventArgs e = new WindowSetResizableEventArgs(resizable);
				this.windowSetResizableEvent(this, e);
			}
		}
		/// <summary>
		/// Notifies container to move the WebBrowser to the specified top coordinate.
		/// </summary>
		/// <param name="top">Top coordinate of the WebBrowser.</param>
		public virtual void RaiseWindowSetTop(int top)
		{
			if (this.windowSetTopEvent != null)
			{
				WindowSetTopEventArgs e = new WindowSetTopEventArgs(top);
				this.windowSetTopEvent(this, e);
			}
		}
		/// <summary>
		/// Notifies container to resize the WebBrowser object to the specified width.
		/// </summary>
		public virtual void RaiseWindowSetWidth(int width)
		{
			if (this.windowSetWidthEvent != null)
			{
				WindowSetWidthEventArgs e = new WindowSetWidthEventArgs(width);
				this.windowSetWidthEvent(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Gets the requested URL, or navigates the WebBrowser to a new page at a specified URL.
		/// </summary>
		[Browsable(false)]
		public System.Uri Url
		{
			get
			{
				// The result starts as null and becomes non-null only when parsing succeeds.
				System.Uri uri = null;
				string location;

				location = this.LocationURL;
				// A null or empty location means no page has been loaded yet. The getter returns
				// null instead of throwing.
				if (location == null || location.Length == 0)
					return null;

				try
				{
					// LocationURL can hold text that System.Uri cannot parse. Such values are
					// mapped to null, so callers must handle a null Url even after navigation.
					uri = new System.Uri(location);
				}
				catch (System.UriFormatException) //sometimes LocationURL doesn't exist yet
				{
					uri = null;
				}
				return uri;
			}
			set
			{
				// The setter returns quietly when the browser is not created, unlike the methods
				// above, which throw.
				if (this.GetOcx() == null)
					return;

				// A Uri whose text is empty is treated the same as null.
				if (value != null && value.ToString() == String.Empty)
					value = null;
				this.Navigate(value);
			}
		}

		/// <overloads>Navigates the WebBrowser to the specified URL</overloads>
		/// <summary>
		/// Navigates the WebBrowser to the specified URL, opening a new window if specified.
		/// </summary>
		/// <param name="url">URL to navigate to</param>
		/// <param name="newWindow">true to create a new window; otherwise, false.</param>
		public void Navigate(string url, bool newWindow)
		{
			// The boolean is mapped to the OpenInNewWindow flag. All other flags stay at their
			// defaults.
			BrowserNavConstants navFlags = newWindow ? BrowserNavConstants.OpenInNewWindow : BrowserNavConstants.Default;
			this.Navigate(url, navFlags);
		}

		/// <summary>
		/// Navigates the WebBrowser to the specified URL in a target frame.
		/// </summary>
		/// <param name="url">URL to navigate to</param>
		/// <param name="targetFrameName">The name of the frame in which to display the document.</param>
		public void Navigate(string url, string targetFrameName)
		{
			this.Navigate(url, BrowserNavConstants.Default, targetFrameName);
		}

		/// <summary>
		/// Navigates the WebBrowser to the specified URL in a target frame, 
		/// also specifying the data to send and the HTTP headers.
		/// </summary>
		/// <param name="url">URL to navigate to</param>
		/// <param name="targetFrameName">The name of the frame in which to display the document.</param>
		/// <param name="postData">The data to send to the server when using the POST protocol.</param>
		/// <param name="additionalHeaders">The HTTP headers to send to the server.</param>
		public void Navigate(string url, string targetFrameName, byte[] postData, string additionalHeaders)
		{
			this.Navigate(url, BrowserNavConstants.Default, targetFrameName, postData, additionalHeaders);
		}

		/// <overloads>Navigates the WebBrowser to the specified URL</overloads>
		/// <summary>
		/// Navigates the WebBrowser to the specified URL.
		/// </summary>
		/// <param name="url">URL to navigate to</param>
		public void Navigate(Uri url)
		{
			this.Navigate(url, false);
		}

		/// <summary>
		/// Navigates the WebBrowser to the specified URL, opening a new window if specified.
		/// </summary>
		/// <param name="url">URL to navigate to</param>
		/// <param name="newWindow">true to create a new window; otherwise, false.</param>
		public void Navigate(Uri url, bool newWindow)
		{
			BrowserNavConstants navFlags = newWindow ? BrowserNavConstants.OpenInNewWindow : BrowserNavConstants.Default;
			// A null Uri is turned into a navigation to about:blank, so Navigate(null) clears the
			// page instead of failing.
			if (url == null)
			{
				this.Navigate("about:blank", navFlags);
			}
			else
			{
				this.Navigate(url.ToString(), navFlags);
			}
		}

		/// <summary>
		/// Navigates the WebBrowser to the specified URL in a target frame.
		/// </summary>
		/// <param name="url">URL to navigate to</param>
		/// <param name="targetFrameName">The name of the frame in which to display the document.</param>
		public void Navigate(Uri url, string targetFrameName)
		{
			// Unlike the overload above, a null url reaches ToString here and throws a
			// NullReferenceException.
			this.Navigate(url.ToString(), targetFrameName);
		}

		/// <summary>
		/// Navigates the WebBrowser to the specified URL in a target frame, 
		/// also specifying the data to send and the HTTP headers.
		/// </summary>
		/// <param name="url">URL to navigate to</param>
		/// <param name="targetFrameName">The name of the frame in which to display the document.</param>
		/// <param name="postData">The data to send to the server when using the POST protocol.</param>
		/// <param name="additionalHeaders">The HTTP headers to send to the server.</param>
		public void Navigate(Uri url, string targetFrameName, byte[] postData, string additionalHeaders)
		{
			// A null url throws here as well. postData is passed on as a byte array boxed to
			// object.
			this.Navigate(url.ToString(), BrowserNavConstants.Default, targetFrameName, postData, additionalHeaders);
		}

		/// <summary>
		/// Instructs the WebBrowser to print its content using default parameters
		/// and without prompting the user.
		/// </summary>
		public virtual void Print()
		{
			// DontPromptUser prints at once with the default settings and shows no dialog.
			this.ExecWB(Command.Print, CommandOptions.DontPromptUser);
		}

		/// <summary>
		/// Prompts the user with the Page Setup dialog box. 
		/// The user can then change the settings for printing a web page, and can view a preview of his or her changes.
		/// </summary>
		public virtual void ShowPageSetupDialog()
		{
			this.ExecWB(Command.PageSetup, CommandOptions.PromptUser);
		}

		/// <summary>
		/// Prompts the user with a print dialog.
		/// </summary>
		public virtual void ShowPrintDialog()
		{
			this.ExecWB(Command.Print, CommandOptions.PromptUser);
		}

		/// <summary>
		/// Prompts the user with a print dialog.
		/// </summary>
		/// <param name="header">Text to insert in the header when the document is printed.</param>
		/// <param name="footer">Text to insert in the footer when the document is printed.</param>
		public virtual void ShowPrintDialog(string header, string footer)
		{
			// The print command takes the header and footer as an array, header first.
			object headerFooter = new object[] { header, footer };
			this.ExecWB(Command.Print, CommandOptions.PromptUser, ref headerFooter);
		}

		/// <summary>
		/// Opens a print preview window.
		/// </summary>
		public virtual void ShowPrintPreviewDialog()
		{
			this.ExecWB(Command.PrintPreview, CommandOptions.PromptUser);
		}

		/// <summary>
		/// Displays the document properties dialog box for the document that is currently displayed.
		/// </summary>
		public virtual void ShowPropertiesDialog()
		{
			this.ExecWB(Command.Properties, CommandOptions.PromptUser);
		}

		/// <summary>
		/// Shows the Save As dialog box so the user can save the currently
		/// displayed web page to a local drive.
		/// </summary>
		public virtual void ShowSaveAsDialog()
		{
			// DoDefault leaves it to the browser whether a dialog is shown.
			this.ExecWB(Command.SaveAs, CommandOptions.DoDefault);
		}
	}
}
