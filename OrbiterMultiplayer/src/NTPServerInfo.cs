namespace Orbiter.Multiplayer
{
    /// <summary>
    /// An SNTP server and what the client knows of it. Misses counts the queries that got no
    /// answer since the last one that did. Past MissesMaximum misses the server is suspended for
    /// Delay turns (Suspensions counts the hits that remain); past MissesAlarm times Delay misses
    /// it is never asked again.
    /// </summary>
    public class NTPServerInfo
    {
        public NTPServerInfo( string address )
        {
            Address = address;
        }

        public string Address { get; private set; }
        public int Delay { get; set; }
        public int Misses { get; set; }
        public int MissesAlarm { get; set; }
        public int MissesMaximum { get; set; }
        public int Suspensions { get; set; }
    }
}
