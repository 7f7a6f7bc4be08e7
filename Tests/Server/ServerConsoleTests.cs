/*
 * Runs the server console as a child process in a fresh temporary folder and checks what it prints
 * for help arguments, missing or broken configuration files, coloured log lines and key commands.
 * Each test writes its files into that folder and starts the console through Launch. It then waits
 * for the process to exit, or polls the shared Output until the expected text appears. Dispose
 * removes the folder and everything the tests wrote into it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.Server
{
	/// <summary>
	/// Runs ServerConsole.exe under Mono with its input redirected, as a terminal-less start would,
	/// or in a terminal of its own made by script, so Console.ReadKey reads the keys fed to its input.
	/// </summary>
	public class ServerConsoleTests : IDisposable
	{
		/// <summary>
		/// ServerConsole.exe and server.log4net are expected in this folder, which holds the server
		/// assembly.
		/// </summary>
		static readonly string bin = Path.GetDirectoryName (typeof (Orbiter.Multiplayer.Server).Assembly.Location);
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own randomly named
		/// folder.
		/// </summary>
		readonly string dir = Path.Combine (Path.GetTempPath (), Path.GetRandomFileName ());
		/// <summary>
		/// The reader threads of both redirected streams write to this buffer, so every access to
		/// it takes the lock.
		/// </summary>
		readonly StringBuilder output = new StringBuilder ();

		public ServerConsoleTests ()
		{
			Directory.CreateDirectory (dir);
		}

		public void Dispose ()
		{
			Directory.Delete (dir, true);
		}

		/// <summary>
		/// With terminal set, script runs mono inside a new pseudo-terminal and logs to /dev/null.
		/// It runs quietly, flushes its output and passes on the exit code. This lets
		/// Console.ReadKey see the keys written to standard input.
		/// </summary>
		Process Launch (string args, bool terminal = false)
		{
			string command = "\"" + Path.Combine (bin, "ServerConsole.exe") + "\" " + args;
			ProcessStartInfo info = new ProcessStartInfo (terminal ? "script" : "mono", terminal ? "-qfec 'mono " + command + "' /dev/null" : command) {
				WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
			};
			Process process = Process.Start (info);
			DataReceivedEventHandler collect = (sender, e) => { lock (output) output.Append (e.Data).Append ('\n'); };
			process.OutputDataReceived += collect;
			process.ErrorDataReceived += collect;
			process.BeginOutputReadLine ();
			process.BeginErrorReadLine ();
			return process;
		}

		string Output {
			get { lock (output) return output.ToString (); }
		}

		string ConsoleConfiguration (string server, string logger)
		{
			string path = Path.Combine (dir, "console.xml");
			File.WriteAllText (path, "<ServerConsoleConfiguration xmlns=\"http://Orbiter.Multiplayer.Server\" OMPServerConfiguration=\""
				+ server + "\" OMPLoggerConfiguration=\"" + logger + "\" />");
			return path;
		}

		[Theory]
		[InlineData ("-h")]
		[InlineData ("--help")]
		[InlineData ("one two")]
		public void HelpPrintsVersionUsageAndNotes (string args)
		{
			Process console = Launch (args);
			// The timed wait bounds a hang. The untimed wait that follows lets the asynchronous
			// output drain, so Output is complete before the assertions read it.
			Assert.True (console.WaitForExit (60000));
			console.WaitForExit ();
			Assert.Contains ("Server Console - " + new Orbiter.Multiplayer.Version (), Output);
			Assert.Contains ("Usage:      ServerConsole <path_to_configuration>", Output);
			Assert.Contains ("'server.xml' in the application directory", Output);
		}

		/// <summary>
		/// A null content leaves the console file missing. An unclosed tag makes the file
		/// undecodable. An empty string writes a valid console file that names a missing server
		/// file.
		/// </summary>
		[Theory]
		[InlineData (null, "Can't access server console configuration file '{0}' !")]
		[InlineData ("<ServerConsoleConfiguration", "Can't decode server console configuration file!")]
		[InlineData ("", "Can't access server configuration file '{1}' !")]
		public void StartStopsWithTheMessageForAMissingOrUndecodableFile (string content, string message)
		{
			string missing = Path.Combine (dir, "missing.xml");
			// Only the empty case writes console.xml, naming missing.xml for both entries, so
			// placeholder {1} in the message is the missing path.
			string path = content == "" ? ConsoleConfiguration (missing, missing) : missing;
			if (content != null && content != "")
				File.WriteAllText (path, content);

			Process console = Launch ("\"" + path + "\"");
			Assert.True (console.WaitForExit (60000));
			console.WaitForExit ();
			Assert.Contains (string.Format (message, path, missing), Output);
		}

		[Fact]
		public void StartReadsARelativeConfigurationPathFromTheApplicationDirectory ()
		{
			// The console runs in the temporary folder, which is not its application directory.
			string missing = Path.Combine (dir, "missing.xml");
			// The random folder name keeps this copy from clashing with other files in the shared
			// bin folder.
			string name = Path.GetFileName (dir) + ".xml";
			File.Move (ConsoleConfiguration (missing, missing), Path.Combine (bin, name));
			try {
				// Passing the bare file name means the console must find the file beside its
				// executable, not in its working folder.
				Process console = Launch (name);
				Assert.True (console.WaitForExit (60000));
				console.WaitForExit ();
				Assert.Contains ("Can't access server configuration file '" + missing + "' !", Output);
			} finally {
				File.Delete (Path.Combine (bin, name));
			}
		}

		[Fact]
		public void StartLogsThroughTheLoggerConfigurationColouredByLevel ()
		{
			// The web port is taken, so the server's start logs an error.
			TcpListener taken = new TcpListener (IPAddress.Any, 0);
			// Port 0 lets the system pick a free port, and that port stays bound until the finally
			// block stops the listener.
			taken.Start ();
			string server = Path.Combine (dir, "server.xml");
			File.WriteAllText (server, "<OMPServerConfiguration xmlns=\"http://Orbiter.Multiplayer.Server\"><Network Web=\""
				+ ((IPEndPoint) taken.LocalEndpoint).Port + "\" /></OMPServerConfiguration>");

			Process console = Launch ("\"" + ConsoleConfiguration (server, Path.Combine (bin, "server.log4net")) + "\"");
			try {
				Stopwatch watch = Stopwatch.StartNew ();
				while (!Output.Contains ("Unable to start web server") && watch.Elapsed.TotalSeconds < 60)
					Thread.Sleep (100);
				// \x1b[31m and \x1b[0m are the ANSI codes for red and reset.
				Assert.Contains ("ERROR  WEB - \x1b[31mUnable to start web server: \x1b[0m", Output);
				Assert.False (console.HasExited);
			} finally {
				console.Kill ();
				console.WaitForExit ();
				taken.Stop ();
			}
		}

		[Fact]
		public void KeysLockTheServerAndQuitOnlyWithTheAdminPassword ()
		{
			string server = Path.Combine (dir, "server.xml");
			File.WriteAllText (server, "<OMPServerConfiguration xmlns=\"http://Orbiter.Multiplayer.Server\"><Network /><Password Admin=\"secret\" /></OMPServerConfiguration>");

			// The terminal lets Console.ReadKey read the fed keys, and the named logger file does
			// not exist.
			Process console = Launch ("\"" + ConsoleConfiguration (server, Path.Combine (dir, "none.log4net")) + "\"", true);
			try {
				// k is sent and answered before the rest is written, so the lock message comes
				// before the password prompts.
				console.StandardInput.Write ("k");
				console.StandardInput.Flush ();
				Stopwatch watch = Stopwatch.StartNew ();
				while (!Output.Contains ("Server locked.") && watch.Elapsed.TotalSeconds < 60)
					Thread.Sleep (100);
				// Each q asks for the admin password as a line of input. The first answer is wrong
				// and the second one matches.
				console.StandardInput.Write ("qwrong\nqsecret\n");
				console.StandardInput.Flush ();
				Assert.True (console.WaitForExit (60000));
				console.WaitForExit ();
				Assert.Contains ("Server locked.", Output);
				// the wrong password leaves the program running, so q asks a second time
				Assert.Equal (3, Output.Split (new[] { "Enter admin password: " }, StringSplitOptions.None).Length);
			} finally {
				if (!console.HasExited)
					console.Kill ();
			}
		}
	}
}
