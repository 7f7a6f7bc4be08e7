using System.Net;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// A TCP connection to the server. Address and Port are its source; IP is the address that
    /// UDP traffic for its user is sent to. User is null until a user logs in on it.
    /// </summary>
    public class Host
    {
        public bool IsContainer { get; set; }
        public bool IsAdmin { get; set; }
        public IPAddress Address { get; set; }
        public int Port { get; set; }
        public IPAddress IP { get; set; }
        public Version Version { get; set; }
        public User User { get; set; }
        public string Nick { get; set; }
    }
}
