using System;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// Init: a synchronisation cycle starts. Pulse: a query goes out to a server. Block: a server
    /// is suspended after too many misses. Measure: a cycle ended with a new offset. Sample: the
    /// skew was estimated anew. Failure: a cycle ended without any answer. Reset: the measured
    /// history was cleared.
    /// </summary>
    public enum NTPClientProgressKind
    {
        Init,
        Block,
        Pulse,
        Reset,
        Measure,
        Failure,
        Sample
    }

    public class NTPClientProgressEventArgs : EventArgs
    {
        public NTPClientProgressEventArgs( NTPClientProgressKind kind )
        {
            Kind = kind;
        }

        public NTPClientProgressKind Kind { get; private set; }
    }
}
