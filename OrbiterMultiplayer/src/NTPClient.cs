using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using log4net;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// Keeps the local clock's offset and skew against SNTP servers (RFC 4330). Each cycle asks
    /// the usable servers in turn for a number of samples, SampleWaitTime milliseconds apart, and
    /// takes the offset of the answer with the shortest round trip; cycles are CycleWaitTime
    /// milliseconds apart. The skew is the slope of the measured offsets over the local time of the
    /// last measurements. Offsets are in seconds, the skew in seconds per second.
    /// </summary>
    public class NTPClient
    {
        public const int DefaultSampleWaitTime = 250;
        public const int DefaultCycleWaitTime = 2000;

        private const int Port = 123;
        /// <summary>
        /// Seconds from 1900-01-01 (NTP) to 1858-11-17 (Modified Julian Date) and back.
        /// </summary>
        private const double MjdEpochSeconds = 15020 * 86400.0;

        private static readonly ILog log = LogManager.GetLogger( "SNTP" );

        private readonly object sync = new object();
        private readonly List<NTPServerInfo> servers = new List<NTPServerInfo>();
        private readonly List<KeyValuePair<double, double>> measurements = new List<KeyValuePair<double, double>>();
        private readonly ManualResetEvent stopping = new ManualResetEvent( false );
        private readonly int samples;
        private readonly int history;
        private readonly double resetLimit;
        private Thread thread;
        private int next;
        private double offset;
        private double skew;
        private double skewMinimum;
        private double skewMaximum;
        private double reference;

        public NTPClient() : this( 30, 60, DefaultSampleWaitTime, DefaultCycleWaitTime, 0, 0, 10 )
        {
        }

        /// <summary>
        /// offset and skew are where the client starts from until it has measured; a measured
        /// offset that departs by more than resetLimit seconds from the one expected clears the
        /// history of measurements, since the local clock was set.
        /// </summary>
        public NTPClient( int samples, int history, int sampleWaitTime, int cycleWaitTime, double offset, double skew, int resetLimit )
        {
            this.samples = samples;
            this.history = history;
            this.resetLimit = resetLimit;
            SampleWaitTime = sampleWaitTime;
            CycleWaitTime = cycleWaitTime;
            this.offset = offset;
            this.skew = skewMinimum = skewMaximum = skew;
            reference = NTPTime.Now.Seconds;
        }

        public event EventHandler<NTPClientProgressEventArgs> Progress;

        public IEnumerable<NTPServerInfo> Servers
        {
            get { lock ( sync ) return servers.ToArray(); }
        }

        public int SampleWaitTime { get; set; }

        public int CycleWaitTime { get; set; }

        public double Offset
        {
            get { lock ( sync ) return offset; }
        }

        public double Skew
        {
            get { lock ( sync ) return skew; }
        }

        public double SkewMinimum
        {
            get { lock ( sync ) return skewMinimum; }
        }

        public double SkewMaximum
        {
            get { lock ( sync ) return skewMaximum; }
        }

        /// <summary>
        /// The local clock corrected by the last offset and the skew since it was measured.
        /// </summary>
        public NTPTime Now
        {
            get
            {
                double local = NTPTime.Now.Seconds;
                return new NTPTime( local + Expected( local ) );
            }
        }

        public void AddServer( NTPServerInfo server )
        {
            lock ( sync ) servers.Add( server );
        }

        public void Start()
        {
            lock ( sync ) measurements.Clear();
            Raise( NTPClientProgressKind.Reset );
            stopping.Reset();
            thread = new Thread( Run );
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            stopping.Set();
            if ( thread != null )
            {
                thread.Join();
            }
        }

        /// <summary>
        /// One sample from the four timestamps of an exchange made elsewhere, as Modified Julian
        /// Dates: t1 sent and t4 received by the local clock, t2 received and t3 sent by the other's.
        /// </summary>
        public void PTPSample( double t1, double t2, double t3, double t4 )
        {
            Measure( t4 * 86400 - MjdEpochSeconds, ( ( t2 - t1 ) + ( t3 - t4 ) ) / 2 * 86400 );
        }

        private double Expected( double local )
        {
            lock ( sync ) return offset + skew * ( local - reference );
        }

        private void Raise( NTPClientProgressKind kind )
        {
            EventHandler<NTPClientProgressEventArgs> handler = Progress;
            if ( handler != null )
            {
                handler( this, new NTPClientProgressEventArgs( kind ) );
            }
        }

        private void Run()
        {
            using ( UdpClient udp = new UdpClient() )
            {
                do
                {
                    Cycle( udp );
                }
                while ( !stopping.WaitOne( CycleWaitTime ) );
            }
        }

        private void Cycle( UdpClient udp )
        {
            Raise( NTPClientProgressKind.Init );
            double best = double.MaxValue, bestOffset = 0, bestTime = 0;
            for ( int i = 0; i < samples; i++ )
            {
                NTPServerInfo server = NextServer();
                if ( server == null )
                {
                    break;
                }
                Raise( NTPClientProgressKind.Pulse );
                double sampleOffset, delay, time;
                if ( Query( udp, server, out sampleOffset, out delay, out time ) )
                {
                    server.Misses = 0;
                    if ( delay < best )
                    {
                        best = delay;
                        bestOffset = sampleOffset;
                        bestTime = time;
                    }
                }
                else
                {
                    Miss( server );
                }
                if ( stopping.WaitOne( SampleWaitTime ) )
                {
                    return;
                }
            }
            if ( best == double.MaxValue )
            {
                log.Warn( "No server answered in this cycle." );
                Raise( NTPClientProgressKind.Failure );
            }
            else
            {
                Measure( bestTime, bestOffset );
            }
        }

        /// <summary>
        /// The next server in turn that is neither suspended nor blocked for good, or null. Each
        /// turn that passes over a suspended server is a hit that counts its suspension down.
        /// </summary>
        private NTPServerInfo NextServer()
        {
            lock ( sync )
            {
                for ( int i = 0; i < servers.Count; i++ )
                {
                    NTPServerInfo server = servers[ next++ % servers.Count ];
                    if ( server.Suspensions > 0 )
                    {
                        server.Suspensions--;
                    }
                    else if ( server.Misses <= server.MissesAlarm * server.Delay )
                    {
                        return server;
                    }
                }
                return null;
            }
        }

        private void Miss( NTPServerInfo server )
        {
            server.Misses++;
            log.Warn( server.Address + " missed " + server.Misses + " times." );
            if ( server.Misses > server.MissesAlarm * server.Delay )
            {
                log.Error( server.Address + " is blocked permanently." );
                Raise( NTPClientProgressKind.Block );
            }
            else if ( server.Misses > server.MissesMaximum )
            {
                server.Suspensions = server.Delay;
                log.Error( server.Address + " is blocked for " + server.Delay + " turns." );
                Raise( NTPClientProgressKind.Block );
            }
        }

        /// <summary>
        /// Sends one SNTP request and waits up to SampleWaitTime for its answer. Gives the offset
        /// of the server's clock against the local one, the round trip and the local time of the
        /// answer, all in seconds.
        /// </summary>
        private bool Query( UdpClient udp, NTPServerInfo server, out double sampleOffset, out double delay, out double time )
        {
            sampleOffset = delay = time = 0;
            try
            {
                IPEndPoint endPoint = new IPEndPoint( Dns.GetHostAddresses( server.Address )[ 0 ], Port );
                byte[] request = new byte[ 48 ];
                // LI 0, version 4, mode 3 (client)
                request[ 0 ] = 0x23;
                double t1 = NTPTime.Now.Seconds;
                WriteTimestamp( request, 40, t1 );
                udp.Client.ReceiveTimeout = Math.Max( 1, SampleWaitTime );
                udp.Send( request, request.Length, endPoint );
                while ( true )
                {
                    IPEndPoint from = new IPEndPoint( IPAddress.Any, 0 );
                    byte[] answer = udp.Receive( ref from );
                    double t4 = NTPTime.Now.Seconds;
                    // Only the server's answer to this request counts: mode 4 (server), its
                    // originate timestamp ours, and a stratum other than 0 (kiss-o'-death).
                    if ( !from.Equals( endPoint ) || answer.Length < 48 || ( answer[ 0 ] & 7 ) != 4 || answer[ 1 ] == 0
                        || ReadTimestamp( answer, 24 ) != ReadTimestamp( request, 40 ) )
                    {
                        continue;
                    }
                    double t2 = ReadTimestamp( answer, 32 ), t3 = ReadTimestamp( answer, 40 );
                    sampleOffset = ( ( t2 - t1 ) + ( t3 - t4 ) ) / 2;
                    delay = ( t4 - t1 ) - ( t3 - t2 );
                    time = t4;
                    log.Debug( server.Address + ": offset " + sampleOffset + " s, delay " + delay + " s." );
                    return true;
                }
            }
            catch ( SocketException e )
            {
                log.Debug( server.Address + ": " + e.Message );
                return false;
            }
        }

        /// <summary>
        /// Takes a measured offset at a local time into the history, and estimates the skew anew.
        /// </summary>
        private void Measure( double time, double measured )
        {
            bool reset = false, sampled = false;
            lock ( sync )
            {
                if ( measurements.Count > 0 && Math.Abs( measured - Expected( time ) ) > resetLimit )
                {
                    measurements.Clear();
                    reset = true;
                }
                measurements.Add( new KeyValuePair<double, double>( time, measured ) );
                if ( measurements.Count > history )
                {
                    measurements.RemoveAt( 0 );
                }
                offset = measured;
                reference = time;
                if ( measurements.Count > 1 )
                {
                    skew = Slope( measurements );
                    skewMinimum = reset || measurements.Count == 2 ? skew : Math.Min( skewMinimum, skew );
                    skewMaximum = reset || measurements.Count == 2 ? skew : Math.Max( skewMaximum, skew );
                    sampled = true;
                }
            }
            log.Info( "Offset " + measured + " s, skew " + skew * 1e6 + " us/s." );
            if ( reset )
            {
                Raise( NTPClientProgressKind.Reset );
            }
            Raise( NTPClientProgressKind.Measure );
            if ( sampled )
            {
                Raise( NTPClientProgressKind.Sample );
            }
        }

        /// <summary>
        /// The least-squares slope of the values over their times.
        /// </summary>
        private static double Slope( List<KeyValuePair<double, double>> points )
        {
            double t0 = points[ 0 ].Key, st = 0, sv = 0, stt = 0, stv = 0;
            foreach ( KeyValuePair<double, double> p in points )
            {
                double t = p.Key - t0;
                st += t;
                sv += p.Value;
                stt += t * t;
                stv += t * p.Value;
            }
            double n = points.Count, d = n * stt - st * st;
            return d == 0 ? 0 : ( n * stv - st * sv ) / d;
        }

        /// <summary>
        /// NTP timestamps: seconds since 1900 as a 32.32 fixed-point number, big-endian.
        /// </summary>
        private static void WriteTimestamp( byte[] buffer, int index, double seconds )
        {
            ulong value = (ulong) ( seconds * 4294967296.0 );
            for ( int i = 7; i >= 0; i--, value >>= 8 )
            {
                buffer[ index + i ] = (byte) value;
            }
        }

        private static double ReadTimestamp( byte[] buffer, int index )
        {
            ulong value = 0;
            for ( int i = 0; i < 8; i++ )
            {
                value = ( value << 8 ) | buffer[ index + i ];
            }
            return value / 4294967296.0;
        }
    }
}
