using System;
using log4net.Core;

namespace log4net.Appender {
	/// <summary>
	/// An appender that hands each logging event, rendered by its layout, to the handlers of Log.
	/// </summary>
	public class EventThrowAppender : AppenderSkeleton {
		public event EventHandler<EventThrowAppenderEventArgs> Log;

		protected override void Append ( LoggingEvent loggingEvent ) {
			EventHandler<EventThrowAppenderEventArgs> handler = Log;
			if ( handler != null )
				handler(this, new EventThrowAppenderEventArgs(RenderLoggingEvent(loggingEvent)));
		}
	}

	/// <summary>
	/// The text of one logging event as the appender's layout rendered it.
	/// </summary>
	public class EventThrowAppenderEventArgs : EventArgs {
		public EventThrowAppenderEventArgs ( string message ) {
			Message = message;
		}

		public string Message { get; private set; }
	}
}
