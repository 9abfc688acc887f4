using Serilog.Events;
using System;

/// <summary>
/// A Serilog log event sink that passes the text of each event to an action.
/// </summary>
public sealed class ActionLogSink : Serilog.Core.ILogEventSink
{
	private Action<string> act;

	public ActionLogSink(Action<string> action) 
	{
	    act = action;
	}

	/// <summary>
	/// RenderMessage fills in property values but leaves out timestamp, level and exception; a null
	/// action throws here.
	/// </summary>
	public void Emit(LogEvent logEvent)
	{
		this.act(logEvent.RenderMessage());
	}
}
