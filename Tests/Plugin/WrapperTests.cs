using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Xunit;

namespace Tests.Plugin
{
	public class WrapperTests
	{
		// The built plug-in folder: OMPClient.dll, its data files and the managed part in OMP/.
		private static readonly string PluginFolder = Path.GetFullPath (Path.Combine (
			Path.GetDirectoryName (typeof (WrapperTests).Assembly.Location), "../../../../002_Client/bin/Debug/net48"));

		[DllImport ("libc")]
		private static extern IntPtr dlsym (IntPtr handle, string name);

		/// <summary>
		/// The plug-in runs in a domain of its own, so it loads OMPClient.dll and the managed part
		/// from the plug-in folder whatever this domain has loaded.
		/// </summary>
		[Fact]
		public void StartsAddsComparesStopsAndFreesThroughTheWrapper ()
		{
			AppDomain domain = AppDomain.CreateDomain ("plug-in", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.SetData ("plugin", PluginFolder);
				domain.DoCallBack (RunPlugin);
				Assert.True ((int)domain.GetData ("handle") != 0);
				Assert.True ((int)domain.GetData ("sampleWait") > 0);
				Assert.True ((int)domain.GetData ("cycleWait") > 0);
				Assert.Equal ("first", domain.GetData ("up"));
				Assert.Equal (1, domain.GetData ("older"));
				Assert.Equal (-1, domain.GetData ("newer"));
				Assert.Equal (0, domain.GetData ("freed"));
				Assert.Equal (typeof (InvalidOperationException).Name, domain.GetData ("after free"));
			}
			finally
			{
				AppDomain.Unload (domain);
			}
		}

		private static void RunPlugin ()
		{
			string plugin = (string)AppDomain.CurrentDomain.GetData ("plugin");
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
				new AssemblyName (e.Name).Name == "OMPClient" ? Assembly.LoadFrom (Path.Combine (plugin, "OMPClient.dll")) : null;
			Drive ();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private static unsafe void Drive ()
		{
			AppDomain domain = AppDomain.CurrentDomain;
			// 13 native status values: skew (3), clock, clock pulse, wait times (2), MJD (3), system, pulse.
			int* s = (int*)Marshal.AllocHGlobal (13 * sizeof (int));
			for (int i = 0; i < 13; i++)
				s[i] = 0;
			Wrapper* w = (Wrapper*)Marshal.AllocHGlobal (sizeof (Wrapper));
			// abs stands in for the native logger: a native function that takes the level and leaves the text.
			Module1.ConstructWrapper (w, s, s + 1, s + 2, s + 3, (bool*)(s + 4), s + 5, s + 6,
				dlsym (IntPtr.Zero, "abs").ToPointer (), s + 7, s + 8, s + 9, (bool*)(s + 10), s + 11);
			domain.SetData ("handle", *(int*)w);

			Module1.WrapperStart (w);
			domain.SetData ("sampleWait", s[5]);
			domain.SetData ("cycleWait", s[6]);

			Module1.WrapperAdd (w, Ansi ("first"));
			Module1.WrapperAdd (w, Ansi ("second"));
			Module1.WrapperUp (w);
			// WrapperUp drops the answer; the next step up shows where it left the history.
			domain.SetData ("up", ((Orbiter.Multiplayer.Client.Launcher)((GCHandle)new IntPtr (*(int*)w)).Target).Up ());

			domain.SetData ("older", Module1.WrapperCompareVersions (w, Ansi ("1.0.0"), Ansi ("1.0.1")));
			domain.SetData ("newer", Module1.WrapperCompareVersions (w, Ansi ("1.0.1"), Ansi ("1.0.0")));

			Module1.WrapperStop (w);
			Module1.FreeGcRoot ((cy*)w);
			domain.SetData ("freed", *(int*)w);
			domain.SetData ("after free", Assert.ThrowsAny<Exception> (() => Module1.WrapperStart (w)).GetType ().Name);
			Marshal.FreeHGlobal ((IntPtr)w);
			Marshal.FreeHGlobal ((IntPtr)s);
		}

		// An ANSI copy as the native half passes strings; the few bytes go with the process.
		private static unsafe sbyte* Ansi (string text)
		{
			return (sbyte*)Marshal.StringToHGlobalAnsi (text);
		}
	}
}
