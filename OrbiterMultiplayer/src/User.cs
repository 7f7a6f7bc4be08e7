namespace Orbiter.Multiplayer
{
    /// <summary>
    /// A registered user. Host is null while the user has no TCP connection. Time is the user's
    /// simulation clock and LocalTime its local clock, both as Modified Julian Dates.
    /// </summary>
    public class User
    {
        public User( string name )
        {
            Name = name;
            Time = new UserClock();
            LocalTime = new UserClock();
        }

        public string Name { get; private set; }
        public string Nick { get; set; }
        public Host Host { get; set; }
        public int SendToPort { get; set; }
        public bool NAT { get; set; }
        public int ReceiverPort { get; set; }
        public UserClock Time { get; private set; }
        public UserClock LocalTime { get; private set; }
    }

    /// <summary>
    /// The last reading of a user's clock as a Modified Julian Date.
    /// </summary>
    public class UserClock
    {
        public double Now { get; set; }
    }
}
