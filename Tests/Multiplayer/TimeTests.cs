/*
 * Exercises NTPClient against a local NTP server and against addresses that do not answer, feeds
 * it PTP samples by hand, and checks Version parsing and Modified Julian Day conversion. Run
 * starts a client, collects the kinds of its progress events, and stops it once enough of one kind
 * has arrived. The network tests then read the client's state after Stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Orbiter.Multiplayer;
using Xunit;

namespace Tests.Multiplayer
{
	public class TimeTests
	{
		// Runs the client until the kind of progress has been seen count times, for 20 s at most.
		private static List<NTPClientProgressKind> Run (NTPClient client, NTPClientProgressKind kind, int count)
		{
			// Progress is raised on the client's own thread, hence the lock around each add and
			// count.
			List<NTPClientProgressKind> kinds = new List<NTPClientProgressKind> ();
			client.Progress += (sender, e) => { lock (kinds) kinds.Add (e.Kind); };
			client.Start ();
			// 200 polls of 100 ms give the 20 s limit. On timeout, the kinds seen so far are
			// returned and the asserts report what is missing.
			for (int i = 0; i < 200; i++) {
				Thread.Sleep (100);
				lock (kinds)
					if (kinds.Count (k => k == kind) >= count)
						break;
			}
			client.Stop ();
			return kinds;
		}

		[Fact]
		public void SynchronisesAgainstChrony ()
		{
			NTPClient client = new NTPClient (3, 10, 100, 300, 5, 0, 10);
			client.AddServer (new NTPServerInfo ("127.0.0.1") { Delay = 3, MissesMaximum = 3, MissesAlarm = 3 });
			List<NTPClientProgressKind> kinds = Run (client, NTPClientProgressKind.Sample, 2);

			Assert.Contains (NTPClientProgressKind.Measure, kinds);
			Assert.Contains (NTPClientProgressKind.Sample, kinds);
			// Against a server on this machine, the measured offset stays within 50 ms.
			Assert.InRange (client.Offset, -0.05, 0.05);
			Assert.InRange ((client.Now.ToDouble - NTPTime.Now.ToDouble) * 86400, -0.05, 0.05);
		}

		[Fact]
		public void ServersThatDoNotAnswerAreSuspendedOrBlockedForGood ()
		{
			// Past 2 misses suspended for 100 turns; past 1 * 2 misses never asked again.
			NTPServerInfo suspended = new NTPServerInfo ("127.0.0.3") { Delay = 100, MissesMaximum = 2, MissesAlarm = 1 };
			NTPServerInfo blocked = new NTPServerInfo ("127.0.0.4") { Delay = 2, MissesMaximum = 5, MissesAlarm = 1 };
			NTPClient client = new NTPClient (3, 10, 100, 100, 0, 0, 10);
			client.AddServer (blocked);
			client.AddServer (suspended);
			List<NTPClientProgressKind> kinds = Run (client, NTPClientProgressKind.Block, 2);

			// Each server stops at 3 misses: the first without any suspension, the second after at
			// least one suspension.
			Assert.Equal (3, blocked.Misses);
			Assert.Equal (0, blocked.Suspensions);
			Assert.Equal (3, suspended.Misses);
			Assert.InRange (suspended.Suspensions, 1, 100);
			Assert.Contains (NTPClientProgressKind.Failure, kinds);
			// Nothing answers, so no measurement is ever reported.
			Assert.DoesNotContain (NTPClientProgressKind.Measure, kinds);
		}

		[Fact]
		public void PTPSamplesGiveOffsetAndSkewAndAJumpResetsTheHistory ()
		{
			const double second = 1 / 86400.0;
			NTPClient client = new NTPClient (3, 10, 100, 100, 0, 0, 10);
			List<NTPClientProgressKind> kinds = new List<NTPClientProgressKind> ();
			client.Progress += (sender, e) => kinds.Add (e.Kind);

			// The other clock is 2 s ahead; 0.2 s each way.
			client.PTPSample (60000, 60000 + 2.2 * second, 60000 + 2.3 * second, 60000 + 0.5 * second);
			// Offset = ((2.2 - 0) + (2.3 - 0.5)) / 2 = 2.0 s. The round trip (0.5 - 0) - (2.3 -
			// 2.2) = 0.4 s gives 0.2 s each way.
			Assert.Equal (2.0, client.Offset, 4);
			// 100 s later it is 2.01 s ahead: a skew of 100 us/s.
			double t = 60000 + 100 * second;
			client.PTPSample (t, t + 2.21 * second, t + 2.31 * second, t + 0.5 * second);
			// (2.21 + (2.31 - 0.5)) / 2 = 2.01 s.
			Assert.Equal (2.01, client.Offset, 4);
			// Skew = (2.01 - 2.0) / 100 s = 1e-4, checked to 7 decimal places.
			Assert.Equal (1e-4, client.Skew, 7);
			// The first sample only measures; a second one is needed before a Sample, with a skew,
			// is reported.
			Assert.Equal (new[] { NTPClientProgressKind.Measure, NTPClientProgressKind.Measure, NTPClientProgressKind.Sample }, kinds.ToArray ());

			kinds.Clear ();
			t += 100 * second;
			client.PTPSample (t, t + 30.2 * second, t + 30.3 * second, t + 0.5 * second);
			// An offset of (30.2 + 29.8) / 2 = 30 s breaks with the history, which is reset before
			// this sample is measured.
			Assert.Equal (new[] { NTPClientProgressKind.Reset, NTPClientProgressKind.Measure }, kinds.ToArray ());
			Assert.Equal (30.0, client.Offset, 4);
		}

		[Theory]
		[InlineData ("1.2", "1.10", -1)]
		[InlineData ("2.0.1", "2.0.0", 1)]
		[InlineData ("3.4.5.6", "3.4.5.6", 0)]
		public void VersionsParseAndOrder (string left, string right, int order)
		{
			Orbiter.Multiplayer.Version a = Orbiter.Multiplayer.Version.Parse (left), b = Orbiter.Multiplayer.Version.Parse (right);
			// Parts compare as numbers: 2 < 10 makes 1.2 older than 1.10.
			Assert.Equal (order < 0, a < b);
			Assert.Equal (order > 0, a > b);
			// ToString gives back the parsed text.
			Assert.Equal (left, a.ToString ());
			// A non-numeric part throws.
			Assert.Throws<FormatException> (() => Orbiter.Multiplayer.Version.Parse ("1.x"));
		}

		[Fact]
		public void ModifiedJulianDaysConvertInsideTheRangeAndThrowOutside ()
		{
			// Day 0 is the epoch at midnight.
			Assert.Equal (new DateTime (1858, 11, 17, 0, 0, 0), HighResolutionDateTime.FromModifiedJulianDay (0).DateTime);
			HighResolutionDateTime time = HighResolutionDateTime.FromModifiedJulianDay (51544.5 + 0.25 / 86400);
			// 0.25 / 86400 days is 0.25 s, which is 2,500,000 ticks of 100 ns.
			Assert.Equal (new DateTime (2000, 1, 1, 12, 0, 0).AddTicks (2500000), time.DateTime);
			// ToString shows seven fractional digits, down to the tick.
			Assert.Equal ("2000-01-01 12:00:00.2500000", time.ToString ());
			// Both out-of-range day counts fall outside what DateTime can hold; NaN is rejected
			// the same way.
			Assert.Throws<ArgumentOutOfRangeException> (() => HighResolutionDateTime.FromModifiedJulianDay (-700000));
			Assert.Throws<ArgumentOutOfRangeException> (() => HighResolutionDateTime.FromModifiedJulianDay (3000000));
			Assert.Throws<ArgumentOutOfRangeException> (() => HighResolutionDateTime.FromModifiedJulianDay (double.NaN));
		}
	}
}
