using System;
using System.Collections.Generic;

namespace Orbiter.Multiplayer
{
    // API skeleton: the synchronisation itself is being written.
    public class NTPClient
    {
        public const int DefaultSampleWaitTime = 250;
        public const int DefaultCycleWaitTime = 2000;

        private readonly List<NTPServerInfo> servers = new List<NTPServerInfo>();

        public NTPClient() : this( 30, 60, DefaultSampleWaitTime, DefaultCycleWaitTime, 0, 0, 10 )
        {
        }

        public NTPClient( int samples, int history, int sampleWaitTime, int cycleWaitTime, double offset, double skew, int missesMaximum )
        {
            SampleWaitTime = sampleWaitTime;
            CycleWaitTime = cycleWaitTime;
            Offset = offset;
            Skew = skew;
        }

        public event EventHandler<NTPClientProgressEventArgs> Progress;

        public IEnumerable<NTPServerInfo> Servers { get { return servers; } }
        public int SampleWaitTime { get; set; }
        public int CycleWaitTime { get; set; }
        public double Offset { get; private set; }
        public double Skew { get; private set; }
        public double SkewMinimum { get; private set; }
        public double SkewMaximum { get; private set; }
        public NTPTime Now { get { return new NTPTime( NTPTime.Now.Seconds + Offset ); } }

        public void AddServer( NTPServerInfo server )
        {
            servers.Add( server );
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void PTPSample( double t1, double t2, double t3, double t4 )
        {
        }
    }
}
