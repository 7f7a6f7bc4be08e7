using System;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// A point in time taken from a Modified Julian Date, kept to the tick (100 ns).
    /// </summary>
    public class HighResolutionDateTime
    {
        /// <summary>
        /// Day 0 of the Modified Julian Date: 1858-11-17 00:00 UTC.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime( 1858, 11, 17, 0, 0, 0, DateTimeKind.Utc );

        private HighResolutionDateTime( DateTime dateTime )
        {
            DateTime = dateTime;
        }

        public DateTime DateTime { get; private set; }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the day lies outside DateTime's range.
        /// </summary>
        public static HighResolutionDateTime FromModifiedJulianDay( double mjd )
        {
            double ticks = mjd * TimeSpan.TicksPerDay;
            if ( !( ticks >= -Epoch.Ticks && ticks <= DateTime.MaxValue.Ticks - Epoch.Ticks ) )
            {
                throw new ArgumentOutOfRangeException( "mjd", mjd, "The day lies outside the range of DateTime." );
            }
            return new HighResolutionDateTime( Epoch.AddTicks( (long) ticks ) );
        }

        public override string ToString()
        {
            return DateTime.ToString( "yyyy-MM-dd HH:mm:ss.fffffff" );
        }
    }
}
