using System;

using Orbiter.Platform;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// A time as seconds since the NTP epoch, 1900-01-01 00:00 UTC. Now reads the local clock in
    /// high resolution from the platform's performance counter, which is set against the system
    /// clock once, when the type is first used.
    /// </summary>
    public class NTPTime
    {
        /// <summary>
        /// The Modified Julian Date of the NTP epoch.
        /// </summary>
        private const double EpochMjd = 15020;
        private static readonly DateTime Epoch = new DateTime( 1900, 1, 1, 0, 0, 0, DateTimeKind.Utc );
        private static readonly long frequency;
        private static readonly long startCount;
        private static readonly double startSeconds;

        static NTPTime()
        {
            Functions.QueryPerformanceFrequency( out frequency );
            Functions.QueryPerformanceCounter( out startCount );
            startSeconds = ( DateTime.UtcNow - Epoch ).TotalSeconds;
        }

        public NTPTime( double seconds )
        {
            Seconds = seconds;
        }

        public double Seconds { get; private set; }

        public static NTPTime Now
        {
            get
            {
                long count;
                Functions.QueryPerformanceCounter( out count );
                return new NTPTime( startSeconds + (double) ( count - startCount ) / frequency );
            }
        }

        /// <summary>
        /// The time as a Modified Julian Date.
        /// </summary>
        public double ToDouble
        {
            get { return EpochMjd + Seconds / 86400; }
        }
    }
}
