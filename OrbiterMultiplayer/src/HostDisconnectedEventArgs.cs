/*
 * Passes the details of a host disconnect to event handlers: the reason, the socket error code and
 * any exception. All three are set once in the constructor and are read-only afterwards.
 */
using System;
using System.Net.Sockets;

namespace Orbiter.Multiplayer
{
    public class HostDisconnectedEventArgs : EventArgs
    {
        public HostDisconnectedEventArgs( HostDisconnectedReason reason, SocketError error, Exception exception )
        {
            Reason = reason;
            Error = error;
            Exception = exception;
        }

        public HostDisconnectedReason Reason { get; private set; }
        public SocketError Error { get; private set; }
        public Exception Exception { get; private set; }
    }
}
