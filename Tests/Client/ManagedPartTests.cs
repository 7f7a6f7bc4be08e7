using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Orbiter.Multiplayer;
using Orbiter.Multiplayer.Client;
using Xunit;

namespace Tests.Client
{
	// The managed part as the plug-in drives it: native memory behind its IntPtr properties, a native
	// logger, and its data files in the parent of its folder (Tests/bin/Debug in this run).
	[Collection ("Client")]
	public class ManagedPartTests : IDisposable
	{
		private const string Fast = "<NTP Samples=\"2\">", Timing = "<Timing SNTP=\"100\" Resync=\"300\" />";
		private static readonly string Here = Path.GetDirectoryName (typeof (ManagedPartTests).Assembly.Location);
		private readonly ManagedPart part = new ManagedPart ();
		private readonly List<IntPtr> memory = new List<IntPtr> ();
		private readonly List<Tuple<int, string>> lines = new List<Tuple<int, string>> ();
		private readonly Delegate logger;

		public ManagedPartTests ()
		{
			foreach (PropertyInfo property in typeof (ManagedPart).GetProperties ())
				if (property.PropertyType == typeof (IntPtr) && property.CanRead) {
					memory.Add (Marshal.AllocHGlobal (4));
					Marshal.WriteInt32 (memory.Last (), 0);
					property.SetValue (part, memory.Last ());
				}
			// Mono hands back the delegate behind a pointer made from one, so it is of the part's own type.
			logger = Delegate.CreateDelegate (typeof (ManagedPart).GetNestedType ("LoggerDelegate", BindingFlags.NonPublic), this, "Log");
			part.Logger = Marshal.GetFunctionPointerForDelegate (logger);
		}

		public void Dispose ()
		{
			part.Stop ();
			memory.ForEach (Marshal.FreeHGlobal);
		}

		private void Log (int level, IntPtr text)
		{
			lock (lines)
				lines.Add (Tuple.Create (level, Marshal.PtrToStringAnsi (text)));
		}

		private List<Tuple<int, string>> Lines (int level)
		{
			lock (lines)
				return lines.Where (l => l.Item1 == level).ToList ();
		}

		// Writes the shipped OMPClient.xml, with each pair of strings replaced, to the plug-in folder and starts.
		private string Start (params string[] replace)
		{
			string text = File.ReadAllText (Path.Combine (Here, "OMPClient.xml"));
			for (int i = 0; i < replace.Length; i += 2)
				text = text.Replace (replace [i], replace [i + 1]);
			string file = Path.Combine (Here, "..", "OMPClient.xml");
			File.WriteAllText (file, text);
			part.Start ();
			return file;
		}

		private static int Read (IntPtr native)
		{
			return Marshal.ReadInt32 (native);
		}

		// Waits for the condition, 30 s at most.
		private static void WaitFor (Func<bool> condition)
		{
			for (int i = 0; i < 3000 && !condition (); i++)
				Thread.Sleep (10);
			Assert.True (condition ());
		}

		[Fact]
		public void StartReadsThePluginFolderAndForwardsSntpLinesAtLevel4 ()
		{
			Start ();
			Assert.Equal (250, Read (part.SampleWaitTime));
			Assert.Equal (2000, Read (part.SynchronizationWaitTime));
			WaitFor (() => Lines (4).Count > 0);
			Assert.StartsWith ("127.0.0.1: offset ", Lines (4) [0].Item2);
			Assert.Equal ("[1]   OK since 0 misses: 127.0.0.1\r\n", part.GenerateSNTPLog ().ToString ());
		}

		[Fact]
		public void SynchronisationDrivesTheClockAndSkewInNativeMemory ()
		{
			Marshal.WriteInt32 (part.SynchronizationAverage, int.MinValue);
			Start ("<NTP>", Fast, "<Timing />", Timing);
			Assert.Equal (100, Read (part.SampleWaitTime));
			// The first measurement shows the idle clock, the next one fades it out.
			WaitFor (() => Read (part.ClockVisibility) == 2);
			WaitFor (() => Read (part.ClockVisibility) == 1);
			WaitFor (() => Read (part.SynchronizationAverage) != int.MinValue);
			Assert.InRange (Read (part.SynchronizationAverage), -1000, 1000);
			Assert.InRange (Read (part.SynchronizationMinimum), -1000, Read (part.SynchronizationMaximum));
			Assert.InRange ((part.Now - part.NowLocal) * 86400, -0.05, 0.05);
			Assert.InRange (part.NowLocal - (DateTime.UtcNow - new DateTime (1858, 11, 17)).TotalDays, -1e-5, 1e-5);

			Marshal.WriteInt32 (part.SampleWaitTime, 123);
			Marshal.WriteInt32 (part.SynchronizationWaitTime, 456);
			part.Update ();
			Assert.Equal (123, Read (part.SampleWaitTime));
			Assert.Equal (456, Read (part.SynchronizationWaitTime));
		}

		[Fact]
		public void PtpSampleSetsTheOffsetWhenTheNtpSectionIsLeftOut ()
		{
			Start ("<NTP>", "<!--", "</NTP>", "-->");
			Assert.Equal ("", part.GenerateSNTPLog ().ToString ());
			double now = part.NowLocal, second = 1 / 86400.0;
			// The other clock is 3 s ahead; the exchange took 2 ms each way.
			part.PTPSample (now, now + 3 * second + 0.002 * second, now + 3 * second + 0.003 * second, now + 0.005 * second);
			Assert.InRange ((part.Now - part.NowLocal) * 86400, 2.99, 3.01);
		}

		[Fact]
		public void SntpReportFollowsAServerThatDoesNotAnswer ()
		{
			// Suspended past 1 miss for 1 turn, blocked for good past 1 * 2 misses.
			Start ("<NTP>", "<NTP Samples=\"1\">", "\"127.0.0.1\"", "\"127.0.0.3\" Misses=\"1\" Delay=\"1\" Alarm=\"2\"",
				"<Timing />", "<Timing SNTP=\"300\" Resync=\"300\" />");
			List<string> seen = new List<string> ();
			WaitFor (() => {
				seen.Add (part.GenerateSNTPLog ().ToString ());
				return seen.Last ().Contains ("PERMANENTLY");
			});
			// Each state holds for a cycle; a report made amid a miss may show a passing one.
			string[] states = { "]   OK since 0 misses", "]   OK since 1 misses", "] BLOCKED at 2 misses for 1 hits",
				"] PENDING at 2 misses", "] BLOCKED at 3 misses PERMANENTLY" };
			int found = 0;
			foreach (string line in seen)
				if (found < states.Length && line == "[1" + states [found] + ": 127.0.0.3\r\n")
					found++;
			Assert.True (found == states.Length, string.Join ("", seen.Distinct ()));
		}

		[Fact]
		public void AnalyseLogsTheStunTestsAtLevel0AndThenTheAdviceAtLevelMinus2 ()
		{
			Start ();
			part.Analyse ();
			WaitFor (() => Lines (-2).Count > 0);
			lock (lines) {
				Assert.Equal (new [] { 0, 0, -2 }, lines.Where (l => l.Item1 <= 0).Select (l => l.Item1));
				Assert.StartsWith ("STUN test I with 127.0.0.1:3478: mapped to 127.0.0.1:", lines.First (l => l.Item1 == 0).Item2);
			}
			Assert.StartsWith ("Your system is not behind a NAT.", Lines (-2) [0].Item2);
		}

		[Fact]
		public void HistoryStepsUpToTheOldestAndDownPastTheNewest ()
		{
			part.Add ("one\r\n");
			part.Add ("two\n");
			Assert.Equal (new [] { "two", "one", "one", "two", "", "" },
				new [] { part.Up (), part.Up (), part.Up (), part.Down (), part.Down (), part.Down () });
			part.Add ("three");
			Assert.Equal ("three", part.Up ());
		}

		[Fact]
		public void HistoryKeepsTheNewestHundred ()
		{
			for (int i = 1; i <= 101; i++)
				part.Add (i.ToString ());
			for (int i = 0; i < 100; i++)
				part.Up ();
			Assert.Equal ("2", part.Up ());
		}

		private List<log4net.Core.LoggingEvent> Logged (int level, string message)
		{
			Start ();
			MemoryAppender appender = new MemoryAppender ();
			((Hierarchy) LogManager.GetRepository ()).Root.AddAppender (appender);
			part.Log (level, message);
			return appender.GetEvents ().Where (e => e.LoggerName != "SNTP").ToList ();
		}

		[Theory]
		[InlineData (1, "    ", "INFO"), InlineData (2, " TCP", "INFO"), InlineData (3, " UDP", "INFO")]
		[InlineData (9, " UDP", "DEBUG"), InlineData (6, " CLK", "INFO"), InlineData (7, "  GC", "INFO")]
		[InlineData (30, " UDP", "ERROR"), InlineData (10, "    ", "ERROR"), InlineData (5, "    ", "DEBUG")]
		[InlineData (20, " TCP", "ERROR"), InlineData (100, " TCP", "DEBUG"), InlineData (101, "Chat", "INFO")]
		[InlineData (4, null, null)]
		public void LogPicksLoggerAndLevelByTheNumber (int level, string name, string severity)
		{
			List<log4net.Core.LoggingEvent> events = Logged (level, "message");
			Assert.Equal (name == null ? "" : name + " " + severity + " message",
				string.Join ("|", events.Select (e => e.LoggerName + " " + e.Level + " " + e.RenderedMessage)));
		}

		[Theory]
		[InlineData ("one\ntwo\r\nrest", "one|two\r")]
		[InlineData ("no line end", "")]
		public void Log102LogsEachEndedLineAsTcpDebug (string message, string logged)
		{
			List<log4net.Core.LoggingEvent> events = Logged (102, message);
			Assert.All (events, e => Assert.Equal (" TCP DEBUG", e.LoggerName + " " + e.Level));
			Assert.Equal (logged, string.Join ("|", events.Select (e => e.RenderedMessage)));
		}

		private static OMPClientConfiguration Saved (string file)
		{
			using (FileStream stream = File.OpenRead (file))
				return (OMPClientConfiguration) new XmlSerializer (typeof (OMPClientConfiguration)).Deserialize (stream);
		}

		[Fact]
		public void SaveConfigWritesTheSettingsWithTheMeasuredOffsetAndSkew ()
		{
			Marshal.WriteInt32 (part.SynchronizationAverage, int.MinValue);
			// Offset and skew to start from, far from what chrony on this machine gives.
			string file = Start ("<NTP>", "<NTP Samples=\"2\" Offset=\"5\" Skew=\"5000\">", "<Timing />", Timing);
			part.Name = "Ann";
			part.Password = "secret";
			part.IP = "10.1.2.3";
			part.TCP = 1600;
			part.UDP = 2600;
			part.Container = true;
			part.QuickLaunch = true;
			part.QuickLeave = false;
			WaitFor (() => Read (part.SynchronizationAverage) != int.MinValue);
			part.SaveConfig ();

			OMPClientConfiguration saved = Saved (file);
			Assert.Equal ("Ann secret 10.1.2.3 1600 2600 True True False Multiplayer Session",
				string.Join (" ", saved.Name, saved.Password, saved.Network.IP, saved.Network.TCP, saved.Network.UDP,
					saved.Container, saved.QuickLaunch, saved.QuickLeave, part.Scenario));
			Assert.InRange (saved.NTP.Offset, -0.05, 0.05);
			Assert.InRange (saved.NTP.Skew, -1000, 1000);
			Assert.Equal ("127.0.0.1", saved.NTP.Items [0].Address);
		}

		[Theory]
		[InlineData (-1, OMPClientConfigurationNetworkConfiguration.CustomSTUN)]
		[InlineData (0, OMPClientConfigurationNetworkConfiguration.Standard)]
		[InlineData (2, OMPClientConfigurationNetworkConfiguration.Custom)]
		public void MethodIsTheConfigurationLessOne (int method, OMPClientConfigurationNetworkConfiguration configuration)
		{
			string file = Start ();
			Assert.Equal (0, part.Method);
			part.Method = method;
			part.SaveConfig ();
			Assert.Equal (configuration, Saved (file).Network.Configuration);
			Assert.Equal (method, part.Method);
		}

		[Theory]
		[InlineData ("1.0", "1.1", 1)]
		[InlineData ("1.2", "1.1.9", -1)]
		[InlineData ("2.0.1", "2.0.1", 0)]
		public void CompareVersionsIsOneWhenTheFirstIsOlder (string first, string second, int result)
		{
			Assert.Equal (typeof (Orbiter.Multiplayer.Version).Assembly.GetName ().Version.ToString (), part.Version ());
			Assert.Equal (result, part.CompareVersions (first, second));
		}

		[Fact]
		public void NewWindowDrawsTheDatabaseAndRedrawsWhenPropagateChangesIt ()
		{
			Control control = Control.FromHandle (part.GetNewWindow ());
			Assert.IsType<ClientControl> (control);
			int paints = 0;
			control.Paint += (sender, e) => paints++;
			using (Form form = new Form ()) {
				form.Controls.Add (control);
				form.Show ();
				WaitFor (() => { Application.DoEvents (); return paints > 0; });
				Bitmap before = Draw (control);

				Marshal.WriteInt32 (part.MjdAverage, 60000);
				Marshal.WriteByte (part.SystemVisibility, 1);
				part.Propagate ();
				int seen = paints;
				WaitFor (() => { Application.DoEvents (); return paints > seen; });
				Bitmap after = Draw (control);
				Assert.Contains (true, Enumerable.Range (0, control.Width).Select (x => before.GetPixel (x, control.Height / 2) != after.GetPixel (x, control.Height / 2)));
			}
		}

		private static Bitmap Draw (Control control)
		{
			Bitmap bitmap = new Bitmap (control.Width, control.Height);
			control.DrawToBitmap (bitmap, new Rectangle (Point.Empty, control.Size));
			return bitmap;
		}
	}
}
