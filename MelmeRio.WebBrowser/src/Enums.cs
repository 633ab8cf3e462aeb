using System;

namespace MelmeRio.WebBrowser
{
	/// <summary>
	/// Navigation flags (BrowserNavConstants).
	/// </summary>
	[Flags]
	public enum BrowserNavConstants
	{
		Default = 0,
		OpenInNewWindow = 0x1
	}

	/// <summary>
	/// Refresh levels (RefreshConstants).
	/// </summary>
	public enum RefreshConstants
	{
		Normal = 0,
		IfExpired = 1,
		Completely = 3
	}

	/// <summary>
	/// Commands for ExecWB and QueryStatusWB (OLECMDID).
	/// </summary>
	public enum Command
	{
		SaveAs = 4,
		Print = 6,
		PrintPreview = 7,
		PageSetup = 8,
		Properties = 10
	}

	/// <summary>
	/// Execution options for ExecWB (OLECMDEXECOPT).
	/// </summary>
	public enum CommandOptions
	{
		DoDefault = 0,
		PromptUser = 1,
		DontPromptUser = 2
	}

	/// <summary>
	/// Command status flags returned by QueryStatusWB (OLECMDF).
	/// </summary>
	[Flags]
	public enum CommandStatus
	{
		Supported = 0x1,
		Enabled = 0x2
	}

	/// <summary>
	/// Command ids of the CommandStateChange event (CommandStateChangeConstants).
	/// </summary>
	public enum CommandStateChangeConstants
	{
		Forward = 0x1,
		Back = 0x2
	}
}
