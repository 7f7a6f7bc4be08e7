namespace Orbiter.Platform
{
	public class Functions
	{
		public Functions ()
		{
		}

		public static bool QueryPerformanceFrequency (out long frequency)
		{
			frequency = 1000000;
			return true;
		}

		public static bool QueryPerformanceCounter (out long count)
		{
			Mono.Unix.Native.Timeval timeVal;
			Mono.Unix.Native.Timezone timeZone;
			Mono.Unix.Native.Syscall.gettimeofday (out timeVal, out timeZone);
			// Scales seconds to microseconds to match that frequency: 2 seconds plus 5
			// microseconds gives 2000005.
			count = timeVal.tv_sec * 1000000 + timeVal.tv_usec;
			return true;
		}
	}
}
