using System;

using log4net.Core;

namespace log4net.Appender
{
    /// <summary>
    /// Forwards each logging event to its attached appenders with the message coloured by the
    /// event's level through ANSI escape codes: errors red, warnings yellow, information green,
    /// anything lower cyan.
    /// </summary>
    public class AnsiColorForwardingAppender : ForwardingAppender, IDisposable
    {
        private const string Reset = "\x1b[0m";

        protected override void Append( LoggingEvent loggingEvent )
        {
            // The event is copied with everything fixed, so the attached appenders render the
            // copy as they would the original.
            LoggingEventData data = loggingEvent.GetLoggingEventData( FixFlags.All );
            data.Message = Color( loggingEvent.Level ) + data.Message + Reset;
            base.Append( new LoggingEvent( data ) );
        }

        protected override void Append( LoggingEvent[] loggingEvents )
        {
            foreach ( LoggingEvent loggingEvent in loggingEvents )
            {
                Append( loggingEvent );
            }
        }

        private static string Color( Level level )
        {
            if ( level >= Level.Error )
            {
                return "\x1b[31m";
            }
            if ( level >= Level.Warn )
            {
                return "\x1b[33m";
            }
            if ( level >= Level.Info )
            {
                return "\x1b[32m";
            }
            return "\x1b[36m";
        }

        /// <summary>
        /// Closes the appender and the appenders attached to it.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }
}
