// The simulator stand-in: plays the simulator and the plug-in's native half. It allocates the
// native status values, gives a logger that prints level and text (a delegate of the managed
// part's own logger type, passed as a function pointer), constructs the plug-in's
// Wrapper from the plug-in folder (the argument) and calls WrapperStart; then one Wrapper function
// per line of standard input, with WrapperUpdate, WrapperPropagate and PostStep after each line as
// a frame of the simulator calls them; at the end of input WrapperStop, and the Wrapper is freed.
//   now | local | up | down | log LEVEL TEXT (\n in TEXT: new line) | compare V1 V2 | sntp | check |
//   analyse | ptp T1 T2 T3 T4 | save | window | any other line: a chat command (WrapperAdd)
// WrapperUp, WrapperDown and WrapperGenerateSNTPLog drop the Launcher's answer and no Wrapper
// function gives the status window, so up, down, sntp and window call those Launcher members
// through the handle in the Wrapper's first int, as the Wrapper functions do.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Orbiter.Multiplayer.Client;

internal static unsafe class Program
{
	/// <summary>
	/// The status values that the plug-in's native half keeps and the managed part reads and writes.
	/// </summary>
	private struct Status
	{
		public int SynchronizationAverage, SynchronizationMaximum, SynchronizationMinimum, ClockVisibility;
		public bool ClockPulseVisibility;
		public int SampleWaitTime, SynchronizationWaitTime, MjdAverage, MjdMaximum, MjdMinimum;
		public bool SystemVisibility;
		public int Pulse;

		public override string ToString() {
			return string.Format("values: skew {0} max {1} min {2}, clock {3}, clock pulse {4}, wait {5} / {6}",
				SynchronizationAverage, SynchronizationMaximum, SynchronizationMinimum, ClockVisibility,
				ClockPulseVisibility, SampleWaitTime, SynchronizationWaitTime);
		}
	}

	/// <summary>
	/// The logger handed to the plug-in, kept alive while it runs. Mono hands the delegate behind a
	/// function pointer back as that delegate, so it is of the managed part's own LoggerDelegate type.
	/// </summary>
	private static Delegate logger;

	private static void Log(int level, IntPtr text) {
		Console.WriteLine("log {0}: {1}", level, Marshal.PtrToStringAnsi(text));
	}

	private static void Main(string[] args) {
		string plugin = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
		AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			new AssemblyName(e.Name).Name == "OMPClient" ? Assembly.LoadFrom(Path.Combine(plugin, "OMPClient.dll")) : null;
		// the managed part from the path the Launcher loads it from, so the type is the same one
		Type part = Assembly.LoadFrom(Path.Combine(plugin, "OMP", "OrbiterMultiplayer.Client.dll")).GetType("Orbiter.Multiplayer.Client.ManagedPart");
		logger = Delegate.CreateDelegate(part.GetNestedType("LoggerDelegate", BindingFlags.NonPublic), typeof(Program).GetMethod("Log", BindingFlags.Static | BindingFlags.NonPublic));
		Run();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void Run() {
		Status* s = (Status*)Marshal.AllocHGlobal(sizeof(Status));
		*s = default(Status);
		Wrapper* w = (Wrapper*)Marshal.AllocHGlobal(sizeof(Wrapper));
		Module1.ConstructWrapper(w, &s->SynchronizationAverage, &s->SynchronizationMaximum, &s->SynchronizationMinimum,
			&s->ClockVisibility, &s->ClockPulseVisibility, &s->SampleWaitTime, &s->SynchronizationWaitTime,
			(void*)Marshal.GetFunctionPointerForDelegate(logger), &s->MjdAverage, &s->MjdMaximum, &s->MjdMinimum,
			&s->SystemVisibility, &s->Pulse);
		Module1.WrapperStart(w);
		DateTime start = DateTime.UtcNow, last = start;
		string shown = null, line;
		while ((line = Console.ReadLine()) != null)
		{
			Execute(w, line);
			DateTime now = DateTime.UtcNow;
			s->Pulse++;
			s->SystemVisibility = true;
			Module1.WrapperUpdate(w);
			Module1.WrapperPropagate(w);
			Module1.PostStep((now - start).TotalSeconds, (now - last).TotalSeconds, now.ToOADate() + 15018.0);
			last = now;
			Application.DoEvents();
			if (s->ToString() != shown)
				Console.WriteLine(shown = s->ToString());
		}
		Module1.WrapperStop(w);
		Module1.FreeGcRoot((cy*)w);
		Marshal.FreeHGlobal((IntPtr)w);
		Marshal.FreeHGlobal((IntPtr)s);
	}

	private static void Execute(Wrapper* w, string line) {
		string[] words = line.Split(new[] { ' ' }, 3);
		Launcher launcher = (Launcher)((GCHandle)new IntPtr(*(int*)w)).Target;
		switch (words[0])
		{
			case "now":
				Console.WriteLine("now: {0:R}", Module1.WrapperNow(w, true));
				break;
			case "local":
				Console.WriteLine("local: {0:R}", Module1.WrapperNow(w, false));
				break;
			case "up":
				Console.WriteLine("up: {0}", launcher.Up());
				break;
			case "down":
				Console.WriteLine("down: {0}", launcher.Down());
				break;
			case "log":
				WithAnsi(words[2].Replace("\\n", "\n"), text => Module1.WrapperLog(w, int.Parse(words[1]), text));
				break;
			case "compare":
				WithAnsi(words[1], v1 => WithAnsi(words[2], v2 => Console.WriteLine("compare: {0}", Module1.WrapperCompareVersions(w, v1, v2))));
				break;
			case "sntp":
				Console.Write(launcher.GenerateSNTPLog());
				break;
			case "check":
				Console.WriteLine("check: {0}", Module1.WrapperCheckSNTPServer(w));
				break;
			case "analyse":
				Module1.WrapperAnalyse(w);
				break;
			case "ptp":
				string[] t = line.Split(' ');
				Module1.WrapperPTPSample(w, Number(t[1]), Number(t[2]), Number(t[3]), Number(t[4]));
				break;
			case "save":
				Module1.WrapperSaveConfig(w);
				break;
			case "window":
				Control control = Control.FromHandle(launcher.GetNewWindow());
				Form form = new Form { Text = "Status", ClientSize = control.Size };
				form.Controls.Add(control);
				form.Show();
				break;
			default:
				WithAnsi(line, text => Module1.WrapperAdd(w, text));
				break;
		}
	}

	private static double Number(string text) {
		return double.Parse(text, CultureInfo.InvariantCulture);
	}

	private delegate void AnsiAction(sbyte* text);

	/// <summary>
	/// Calls action with an ANSI copy of text, as the native half passes strings.
	/// </summary>
	private static void WithAnsi(string text, AnsiAction action) {
		IntPtr copy = Marshal.StringToHGlobalAnsi(text);
		action((sbyte*)copy);
		Marshal.FreeHGlobal(copy);
	}
}
