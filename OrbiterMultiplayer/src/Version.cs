namespace Orbiter.Multiplayer
{
    /// <summary>
    /// A program version; new Version() is the version of this assembly.
    /// </summary>
    public class Version
    {
        private readonly System.Version value;

        public Version() : this( typeof( Version ).Assembly.GetName().Version )
        {
        }

        private Version( System.Version value )
        {
            this.value = value;
        }

        /// <summary>
        /// Reads "major.minor[.build[.revision]]"; anything else throws as System.Version.Parse does.
        /// </summary>
        public static Version Parse( string version )
        {
            return new Version( System.Version.Parse( version ) );
        }

        public static bool operator <( Version left, Version right )
        {
            return left.value < right.value;
        }

        public static bool operator >( Version left, Version right )
        {
            return left.value > right.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
