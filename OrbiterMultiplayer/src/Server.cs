using System.IO;
using System.Xml.Serialization;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// The multiplayer server as far as the console and the web pages use it: its configuration,
    /// its map, its NTP client and its web status pages. Sessions (logins, TCP and UDP traffic)
    /// are not part of it here.
    /// </summary>
    public class Server
    {
        private static readonly XmlSerializer ConfigurationSerializer = new XmlSerializer( typeof( OMPServerConfiguration ) );
        private readonly Web web;

        /// <summary>
        /// args[0] names the server configuration file.
        /// </summary>
        public Server( string[] args )
        {
            using ( FileStream stream = File.OpenRead( args[ 0 ] ) )
            {
                Configuration = ConfigurationSerializer.Deserialize( stream ) as OMPServerConfiguration;
            }
            Map = new Map();

            // The NTP section takes the client's form and is optional, as in the client.
            OMPClientConfigurationNTP ntp = Configuration.NTP ?? new OMPClientConfigurationNTP();
            NTP = new NTPClient( ntp.Samples, ntp.History, NTPClient.DefaultSampleWaitTime, NTPClient.DefaultCycleWaitTime,
                ntp.Offset, ntp.Skew / 1e6, 10 );
            if ( ntp.Items != null )
            {
                foreach ( OMPClientConfigurationNTPServer server in ntp.Items )
                {
                    NTP.AddServer( new NTPServerInfo( server.Address ) { Delay = server.Delay, MissesMaximum = server.Misses, MissesAlarm = server.Alarm } );
                }
            }
            web = new Web( this );
        }

        public OMPServerConfiguration Configuration { get; private set; }

        public Map Map { get; private set; }

        public NTPClient NTP { get; private set; }

        /// <summary>
        /// Set while the server is locked (the console's k key).
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// Starts the NTP client, and the web status pages when a web port is configured.
        /// </summary>
        public void Start()
        {
            NTP.Start();
            web.Reconfigure();
        }

        public void Stop()
        {
            if ( Configuration.Network.WebSpecified )
            {
                web.Stop();
            }
            NTP.Stop();
        }
    }
}
