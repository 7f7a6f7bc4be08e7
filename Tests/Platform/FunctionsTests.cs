/*
 * Checks that Functions reports a counter of one million ticks per second, and that its ticks
 * track Stopwatch microseconds across a 200 ms sleep.
 */
using System.Diagnostics;
using System.Threading;
using Orbiter.Platform;
using Xunit;

namespace Tests.Platform
{
	public class FunctionsTests
	{
		[Fact]
		public void CounterAdvancesByThePauseInMicroseconds ()
		{
			long frequency, before, after;
			Assert.True (Functions.QueryPerformanceFrequency (out frequency));
			Assert.Equal (1000000, frequency);

			Stopwatch watch = Stopwatch.StartNew ();
			Assert.True (Functions.QueryPerformanceCounter (out before));
			Thread.Sleep (200);
			Assert.True (Functions.QueryPerformanceCounter (out after));
			watch.Stop ();

			double measured = watch.Elapsed.TotalMilliseconds * 1000;
			// With 200 ms measured, 200000 ticks give a ratio of 1, and the range allows some
			// timing slack around that.
			double ratio = (after - before) / measured;
			Assert.InRange (ratio, 0.8, 1.25);
		}
	}
}
