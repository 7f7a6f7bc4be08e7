using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace Tests.Plugin
{
	public class WrapperTests
	{
		// The built plug-in folder: OMPClient.dll, its data files and the managed part in OMP/.
		private static readonly string PluginFolder = Path.GetFullPath (Path.Combine (
			Path.GetDirectoryName (typeof (WrapperTests).Assembly.Location), "../../../../OMPClient/bin/Debug/net48"));

		[DllImport ("libc")]
		private static extern IntPtr dlsym (IntPtr handle, string name);

		/// <summary>
		/// The plug-in runs in a domain of its own based on a copy of the plug-in folder, as a
		/// simulator loads it, so the managed part comes from its subfolder.
		/// </summary>
		[Fact]
		public void StartsAddsComparesStopsAndFreesThroughTheWrapper ()
		{
			// A copy of the plug-in folder, since WrapperSaveConfig rewrites its OMPClient.xml.
			string plugin = Path.Combine (Path.GetTempPath (), Path.GetRandomFileName ());
			foreach (string file in Directory.GetFiles (PluginFolder, "*", SearchOption.AllDirectories)) {
				string copy = plugin + file.Substring (PluginFolder.Length);
				Directory.CreateDirectory (Path.GetDirectoryName (copy));
				File.Copy (file, copy);
			}
			foreach (string file in new[] { "Tests.dll", "xunit.assert.dll" })
				File.Copy (Path.Combine (AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine (plugin, file));
			AppDomain domain = AppDomain.CreateDomain ("plug-in", null, new AppDomainSetup { ApplicationBase = plugin });
			try
			{
				domain.DoCallBack (RunPlugin);
				Assert.Equal (Path.Combine (plugin, "OMP", "OrbiterMultiplayer.Client.dll"), domain.GetData ("managed"));
				Assert.True ((int)domain.GetData ("handle") != 0);
				Assert.True ((int)domain.GetData ("sampleWait") > 0);
				Assert.True ((int)domain.GetData ("cycleWait") > 0);
				Assert.Equal ("first", domain.GetData ("up"));
				Assert.Equal (1, domain.GetData ("older"));
				Assert.Equal (-1, domain.GetData ("newer"));
				Assert.Equal (0, domain.GetData ("freed"));
				Assert.Equal (typeof (InvalidOperationException).Name, domain.GetData ("after free"));
				Assert.InRange ((double)domain.GetData ("now"), (DateTime.UtcNow - new DateTime (1858, 11, 17)).TotalDays - 0.01, (DateTime.UtcNow - new DateTime (1858, 11, 17)).TotalDays);
				Assert.InRange ((double)domain.GetData ("now") - (double)domain.GetData ("local"), -1e-5, 1e-5);
				Assert.True ((bool)domain.GetData ("check"));
				Assert.Contains ("Offset=\"", File.ReadAllText (Path.Combine (plugin, "OMPClient.xml")));
			}
			finally
			{
				AppDomain.Unload (domain);
				Directory.Delete (plugin, true);
			}
		}

		private static unsafe void RunPlugin ()
		{
			AppDomain domain = AppDomain.CurrentDomain;
			// 12 native status values: skew (3), clock, clock pulse, wait times (2), MJD (3), system, pulse.
			int* s = (int*)Marshal.AllocHGlobal (12 * sizeof (int));
			for (int i = 0; i < 12; i++)
				s[i] = 0;
			Wrapper* w = (Wrapper*)Marshal.AllocHGlobal (sizeof (Wrapper));
			// abs stands in for the native logger: a native function that takes the level and leaves the text.
			Module1.ConstructWrapper (w, s, s + 1, s + 2, s + 3, (bool*)(s + 4), s + 5, s + 6,
				dlsym (IntPtr.Zero, "abs").ToPointer (), s + 7, s + 8, s + 9, (bool*)(s + 10), s + 11);
			domain.SetData ("handle", *(int*)w);

			Module1.WrapperStart (w);
			foreach (Assembly assembly in domain.GetAssemblies ())
				if (assembly.GetName ().Name == "OrbiterMultiplayer.Client")
					domain.SetData ("managed", assembly.Location);
			domain.SetData ("sampleWait", s[5]);
			domain.SetData ("cycleWait", s[6]);

			Module1.WrapperAdd (w, Ansi ("first"));
			Module1.WrapperAdd (w, Ansi ("second"));
			Module1.WrapperUp (w);
			// WrapperUp drops the answer; the next step up shows where it left the history.
			domain.SetData ("up", ((Orbiter.Multiplayer.Client.Launcher)((GCHandle)new IntPtr (*(int*)w)).Target).Up ());

			Module1.WrapperDown (w);
			domain.SetData ("older", Module1.WrapperCompareVersions (w, Ansi ("1.0.0"), Ansi ("1.0.1")));
			domain.SetData ("newer", Module1.WrapperCompareVersions (w, Ansi ("1.0.1"), Ansi ("1.0.0")));

			// The remaining Wrapper functions, each once, as a frame of the simulator would call them.
			Module1.WrapperUpdate (w);
			Module1.WrapperPropagate (w);
			Module1.PostStep (0, 0, 0);
			domain.SetData ("now", Module1.WrapperNow (w, true));
			domain.SetData ("local", Module1.WrapperNow (w, false));
			Module1.WrapperLog (w, 102, Ansi ("line\n"));
			// The other clock is a second ahead: the offset that WrapperSaveConfig writes.
			Module1.WrapperPTPSample (w, 60000, 60000 + 1 / 86400.0, 60000 + 1 / 86400.0, 60000);
			Module1.WrapperGenerateSNTPLog (w);
			domain.SetData ("check", Module1.WrapperCheckSNTPServer (w));
			Module1.WrapperAnalyse (w);
			Module1.WrapperSaveConfig (w);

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
