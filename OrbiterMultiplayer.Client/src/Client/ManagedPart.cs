/*
 * Connects a native host to managed services. It loads the XML client configuration and the
 * log4net setup from the folder above the assembly, then runs an NTP client and a STUN client.
 * Values pass to and from the host through raw memory pointers and a native logging callback, so
 * the host must set the IntPtr properties and Logger before Start, which writes to those pointers.
 * NTP progress events write skew figures and clock visibility into both those pointers and the
 * Database behind the status control; Update and Propagate copy values the other way. Stop
 * detaches the handlers, and SaveConfig writes the running offset and skew back to the same file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using log4net.Appender;
using Orbiter.Multiplayer;

namespace Orbiter.Multiplayer.Client {
	public class ManagedPart {
		/// <summary>
		/// One serializer instance serves both the load in Start and the overwrite in SaveConfig,
		/// so both use the same XML shape.
		/// </summary>
		private static readonly XmlSerializer ConfigurationSerializer = new XmlSerializer(typeof(OMPClientConfiguration));

		/// <summary>
		/// Matches the native callback: a numeric level and a pointer to ANSI text that stays valid
		/// only for the duration of the call.
		/// </summary>
		private delegate void LoggerDelegate ( int level, IntPtr text );
		/// <summary>
		/// Set by the Block progress event and cleared by Init; only Pulse reads it, to start
		/// fading the clock while blocked.
		/// </summary>
		private bool blocked = false;
		/// <summary>
		/// Kept so Stop can detach sntpLogger from the same appender instance.
		/// </summary>
		private EventThrowAppender appender;
		private LoggerDelegate logger = null;
		private ClientControl statusControl;
		private Database database;
		private History<string> commandHistory;

		private NTPClient ntpClient = new NTPClient();
		private readonly STUNClient stunClient = new STUNClient();
		private OMPClientConfiguration configuration;
		private string configurationFileName;

		/// <summary>
		/// Initializes a new instance of the <see cref="ManagedPart"/> class.
		/// </summary>
		public ManagedPart() {
			commandHistory = new History<string>(100, "");
			database = new Database();
			statusControl = new ClientControl();
			statusControl.SetDatabase(database);
			statusControl.Init(true);
		}

		/// <summary>
		/// Starts this instance.
		/// </summary>
		public void Start ( ) {
			// The configuration sits one directory above the assembly, so an assembly in
			// ...\Plugin\Bin reads ...\Plugin\OMPClient.xml.
			string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string pluginPath = Path.Combine(appPath, "..");
			configurationFileName = Path.Combine(pluginPath, "OMPClient.xml");
			using ( FileStream stream = File.OpenRead(configurationFileName) ) {
				configuration = ConfigurationSerializer.Deserialize(stream) as OMPClientConfiguration;
			}
			// A missing NTP element gets a default object so the NTPClient constructor below can
			// read its values; Timing gets no such default and must be present in the file.
			if ( configuration.NTP == null )
				configuration.NTP = new OMPClientConfigurationNTP();

			XmlDocument log4netConfig = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities referenced by the
			// log4net file.
			log4netConfig.XmlResolver = null;
			log4netConfig.Load(Path.Combine(pluginPath, "OMPClient.log4net"));

			log4net.Config.XmlConfigurator.Configure(log4netConfig.DocumentElement);
			// Only an appender named SNTPEventThrowAppender that is also an EventThrowAppender
			// gets hooked; its messages reach the native logger at level 4.
			foreach ( log4net.Appender.IAppender a in LogManager.GetRepository().GetAppenders() )
				if ( a.Name.Equals("SNTPEventThrowAppender") ) {
					appender = a as EventThrowAppender;
					if ( appender != null )
						appender.Log += sntpLogger;
				}

			// The file stores skew in millionths, so a configured Skew of 250 is passed as
			// 0.00025; SaveConfig multiplies it back.
			ntpClient = new NTPClient(
				configuration.NTP.Samples,
				configuration.NTP.History,
				configuration.Timing.SNTP,
				configuration.Timing.Resync,
				configuration.NTP.Offset,
				configuration.NTP.Skew / 1e6,
				10
			);
			// Publishes the client's starting wait times so the host begins from them; Update
			// later reads the host's edits back.
			Marshal.WriteInt32(SampleWaitTime, ntpClient.SampleWaitTime);
			Marshal.WriteInt32(SynchronizationWaitTime, ntpClient.CycleWaitTime);

			if ( configuration.NTP.Items != null )
				foreach ( OMPClientConfigurationNTPServer server in configuration.NTP.Items )
					ntpClient.AddServer(new NTPServerInfo(server.Address) {
						Delay = server.Delay,
						MissesMaximum = server.Misses,
						MissesAlarm = server.Alarm
					});

			// Subscribing before Start ensures that progress events raised once the client runs
			// reach the handler.
			ntpClient.Progress += ntpClient_Progress;
			ntpClient.Start();

			// start STUN after SNTP to yield correct time in log
			string[] stun;
			int port;
			// Any parse or lookup failure here is logged. The primary endpoint is assigned
			// before STUN2 is parsed, so a bad STUN2 can leave the primary set and the alternate
			// unset.
			try {
				stun = configuration.STUN.Split(':');
				// A value without a colon uses port 3478, so "host:19302" yields port 19302 and
				// "host" yields 3478; only the first resolved address is used.
				port = stun.Length > 1 ? Convert.ToInt32(stun[1]) : 3478;
				stunClient.EndPoint = new IPEndPoint(
					Dns.GetHostAddresses(stun[0])[0],
					port
				);
				stun = configuration.STUN2.Split(':');
				port = stun.Length > 1 ? Convert.ToInt32(stun[1]) : 3478;
				stunClient.AlternateEndPoint = new IPEndPoint(
					Dns.GetHostAddresses(stun[0])[0],
					port
				);
			} catch ( Exception e ) {
				rootLog.Error("Unable to use the STUN servers '" + configuration.STUN + "' and '" + configuration.STUN2 + "'.", e);
			}
			// The handler is attached even when endpoint setup failed, so a later Analyse still
			// reports through stunClient_Progress.
			stunClient.Progress += stunClient_Progress;
		}

		private void stunClient_Progress(object sender, STUNResponse args) {
			// Intermediate progress messages go out at level 0, and the final network-type
			// explanation goes out at level -2; any unlisted type falls to the default text.
			int level = -2;
			string text = args.ProgressMessage;
			if ( text != null )
				level = 0;
			else
				switch ( args.NetworkType ) {
					case STUNNetworkType.Unknown:
						text = "Your system is not receiving UDP packets at all. Possible causes are restrictive firewalls, routers or ISPs. In addition, an unresponsive STUN server could also be the culprit. Best course of action here is to check these elements for settings outside of default, or - if it is e.g. a corporate firewall - to establish proper port-forwarding to a custom port. Specifying known working STUN servers in the client configuration file with the \"STUN\" and \"STUN2\" element, respectively, may also yield different results if the default servers ceased to exist.\r\n" +
							"Use custom port setting with an arbitrary port that you forwarded.\r\n";
						break;
					case STUNNetworkType.FullCone:
						text = "Your system is eventually connected to the open internet through a full cone NAT. I.e.: as soon as your machine sent packets out through the NAT, it will get all packets sent to this address and port from everywhere.\r\n" +
							"Do NOT use custom port setting, just connect. Chances are very good that it'll work flawlessly.\r\n";
						break;
					case STUNNetworkType.RestrictedCone:
						text = "Your system is eventually connected to the open internet through a restricted cone NAT. I.e.: as soon as your machine sent packets out to a specific IP through the NAT, it will get all packets sent to this address and port from the IP.\r\n" +
							"Do NOT use custom port setting at first, just connect. Chances are good that it'll work flawlessly.\r\n" +
							"If it doesn't work, use custom port setting with an arbitrary port that you forwarded.\r\n";
						break;
					case STUNNetworkType.PortRestricted:
						text = "Your system is eventually connected to the open internet through a port restricted cone NAT. I.e.: as soon as your machine sent packets out to a specific IP AND port through the NAT, it will get all packets sent to this address and port back from the IP AND port.\r\n" +
							"Do NOT use custom port setting at first, just connect. Chances are that it'll work flawlessly.\r\n" +
							"If it doesn't work, use custom port setting with an arbitrary port that you forwarded.\r\n";
						break;
					case STUNNetworkType.Symmetric:
						text = "Your system is eventually connected to the open internet through a symmetric NAT. I.e.: Only as long as your machine sent packets out to a specific IP and port through the NAT, it will receive packets from there. If the IP and port is changed, so is the NAT endpoint, breaking OMP session initiation protocol.\r\n" +
							"Use custom port setting with an arbitrary port that you forwarded.\r\n";
						break;
					case STUNNetworkType.OpenInternet:
						text = "Your system is not behind a NAT. Do NOT use custom port or hairpinning setting, just connect.\r\n";
						break;
					case STUNNetworkType.OpenInternetFirewall:
						text = "Your system is not behind a NAT, but behind a firewall blocking unsolicited UDP packages. You can either add Orbiter as exception to the firewall, turn it off completely, or allow an arbitrary port for incoming traffic. In the later case, use custom port setting with that port. Otherwise, do NOT use custom port setting, just connect.\r\n";
						break;
					default:
						text = "The system was unable to determine your internet connection details due to a failure of test I after test II! This is indicating a probable connection break during testing and/or a faulty alternate STUN server. Please consider specifying another public STUN server with the \"STUN2\" element in the client configuration and retry the analysis.\r\n";
						break;
				}
			// The string is copied to unmanaged ANSI memory and freed right after the call, so the
			// native logger must copy the text if it keeps it.
			IntPtr textPtr = Marshal.StringToHGlobalAnsi(text);
			logger(level, textPtr);
			Marshal.FreeHGlobal(textPtr);
		}

		private void sntpLogger(object sender, EventThrowAppenderEventArgs e) {
			IntPtr textPtr = Marshal.StringToHGlobalAnsi(e.Message);
			logger(4, textPtr);
			Marshal.FreeHGlobal(textPtr);
		}

		/// <summary>
		/// The native ClockVisibility integer uses 0 for hidden, 1 for fading and 2 for visible,
		/// and each write is mirrored into the database.
		/// </summary>
		private void ntpClient_Progress(object sender, NTPClientProgressEventArgs e) {
			switch ( e.Kind ) {
				case NTPClientProgressKind.Init:
					// The pulse indicator turns on only when the clock is not already hidden.
					if ( Marshal.ReadInt32(ClockVisibility) != 0 ) {
						Marshal.WriteByte(ClockPulseVisibility, 1);
						database.ClockPulseVisible = true;
					}
					blocked = false;
					break;
				case NTPClientProgressKind.Block:
					// A clock that is showing is forced fully visible while servers are blocked; a
					// hidden clock stays hidden.
					if ( Marshal.ReadInt32(ClockVisibility) != 0 ) {
						Marshal.WriteInt32(ClockVisibility, 2);
						database.ClockVisibility = Orbiter.Multiplayer.Client.ClockVisibility.Visible;
					}
					blocked = true;
					break;
				case NTPClientProgressKind.Pulse:
					if ( blocked ) {
						Marshal.WriteInt32(ClockVisibility, 1);
						database.ClockVisibility = Orbiter.Multiplayer.Client.ClockVisibility.Fading;
					}
					break;
				case NTPClientProgressKind.Reset:
					Marshal.WriteInt32(ClockVisibility, 0);
					database.ClockVisibility = Orbiter.Multiplayer.Client.ClockVisibility.Hidden;
					break;
				// Visible (2) turns to fading (1), and the second test then sees 1 and leaves it.
				// Only a hidden clock (0) becomes visible, and a fading clock keeps fading.
				case NTPClientProgressKind.Measure:
					database.FreezeStatusData();
					// fade out
					if ( Marshal.ReadInt32(ClockVisibility) == 2 ) {
						Marshal.WriteInt32(ClockVisibility, 1);
						database.ClockVisibility = Orbiter.Multiplayer.Client.ClockVisibility.Fading;
					}
					// show if idle
					if ( Marshal.ReadInt32(ClockVisibility) == 0 ) {
						Marshal.WriteInt32(ClockVisibility, 2);
						database.ClockVisibility = Orbiter.Multiplayer.Client.ClockVisibility.Visible;
					}
					Marshal.WriteByte(ClockPulseVisibility, 0);
					database.ClockPulseVisible = false;
					database.ThawStatusData();
					break;
				case NTPClientProgressKind.Failure:
					database.FreezeStatusData();
					Marshal.WriteInt32(ClockVisibility, 0);
					database.ClockVisibility = Orbiter.Multiplayer.Client.ClockVisibility.Hidden;
					Marshal.WriteByte(ClockPulseVisibility, 0);
					database.ClockPulseVisible = false;
					database.ThawStatusData();
					break;
				case NTPClientProgressKind.Sample:
					database.FreezeStatusData();
					// Skew values are scaled to millionths and truncated toward zero; a skew of
					// 0.0012 becomes 1200.
					Int32 value32 = (Int32) ( ntpClient.SkewMinimum * 1e6 );
					Marshal.WriteInt32(SynchronizationMinimum, value32);
					database.SkewMin = value32;
					value32 = (Int32) ( ntpClient.SkewMaximum * 1e6 );
					Marshal.WriteInt32(SynchronizationMaximum, value32);
					database.SkewMax = value32;
					value32 = (Int32) ( ntpClient.Skew * 1e6 );
					Marshal.WriteInt32(SynchronizationAverage, value32);
					database.Skew = value32;
					database.ThawStatusData();
					break;
			}
		}

		/// <summary>
		/// Stops this instance.
		/// </summary>
		public void Stop ( ) {
			// Stops the NTP client before detaching, so no progress event arrives after the
			// handlers are gone.
			ntpClient.Stop();
			ntpClient.Progress -= ntpClient_Progress;
			stunClient.Progress -= stunClient_Progress;
			if ( appender != null )
				appender.Log -= sntpLogger;
		}

		public void Update ( ) {
			// Writing the getters back lets the host see the values the client actually holds
			// after its setters have run.
			ntpClient.SampleWaitTime = Marshal.ReadInt32(SampleWaitTime);
			ntpClient.CycleWaitTime = Marshal.ReadInt32(SynchronizationWaitTime);
			Marshal.WriteInt32(SampleWaitTime, ntpClient.SampleWaitTime);
			Marshal.WriteInt32(SynchronizationWaitTime, ntpClient.CycleWaitTime);
		}
		public void Propagate ( ) {
			// Copies host-side MJD figures, visibility and pulse into the database inside one
			// freeze/thaw bracket, the same pattern the NTP handlers use.
			database.FreezeStatusData();
			database.Mjd = Marshal.ReadInt32(MjdAverage);
			database.MjdMax = Marshal.ReadInt32(MjdMaximum);
			database.MjdMin = Marshal.ReadInt32(MjdMinimum);
			database.SystemVisible = Marshal.ReadByte(SystemVisibility) != 0;
			database.Pulse = Marshal.ReadInt32(Pulse);
			database.ThawStatusData();
		}

		public IntPtr GetNewWindow ( ) {
			// CreateControl does nothing if the handle already exists, so repeated calls return
			// the same window.
			statusControl.CreateControl();
			return statusControl.Handle;
		}

		public StringBuilder GenerateSNTPLog ( ) {
			StringBuilder result = new StringBuilder();
			int i = 1;
			foreach ( NTPServerInfo info in ntpClient.Servers ) {
				result.Append('[');
				result.Append(i++);
				// With MissesAlarm 3 and Delay 2 the threshold is 6. Misses 4 with no suspensions
				// and MissesMaximum 5 prints "[1]   OK since 4 misses: address", and 7 misses
				// prints "BLOCKED at 7 misses PERMANENTLY".
				if ( info.Misses <= info.MissesAlarm * info.Delay )
					if ( info.Suspensions == 0 )
						if ( info.Misses <= info.MissesMaximum ) {
							result.Append("]   OK since ");
							result.Append(info.Misses);
							result.Append(" misses");
						} else {
							result.Append("] PENDING at ");
							result.Append(info.Misses);
							result.Append(" misses");
						} else {
						result.Append("] BLOCKED at ");
						result.Append(info.Misses);
						result.Append(" misses for ");
						result.Append(info.Suspensions);
						result.Append(" hits");
					} else {
					result.Append("] BLOCKED at ");
					result.Append(info.Misses);
					result.Append(" misses PERMANENTLY");
				}
				result.Append(": ");
				result.Append(info.Address);
				result.Append("\r\n");
			}
			return result;
		}

		public void Add ( string message ) {
			// Trailing CR/LF is removed so "look\r\n" is stored as "look" for Up and Down to
			// return.
			commandHistory.Add(message.TrimEnd('\n', '\r'));
		}

		public string Up ( ) {
			return commandHistory.Up();
		}

		public string Down ( ) {
			return commandHistory.Down();
		}

		public string Version ( ) {
			return new Version().ToString();
		}

		/// <summary>
		/// These setters change only the in-memory configuration; nothing reaches the file until
		/// SaveConfig.
		/// </summary>
		public string Name {
			get { return configuration.Name; }
			set {
				configuration.Name = value;
			}
		}

		public string Password {
			get { return configuration.Password; }
			set {
				configuration.Password = value;
			}
		}

		public string IP {
			get { return configuration.Network.IP; }
			set {
				configuration.Network.IP = value;
			}
		}

		public int TCP {
			get { return configuration.Network.TCP; }
			set {
				configuration.Network.TCP = value;
			}
		}

		public int UDP {
			get { return configuration.Network.UDP; }
			set {
				configuration.Network.UDP = value;
			}
		}

		public int Method {
			// Exposes the enum as a zero-based index: an enum value of 1 reads as 0, and setting 0
			// stores 1.
			get { return (int) configuration.Network.Configuration - 1; }
			set {
				configuration.Network.Configuration = (OMPClientConfigurationNetworkConfiguration) ( value + 1 );
			}
		}

		public string Scenario {
			get { return configuration.Scenario; }
		}

		public bool Container {
			get { return configuration.Container; }
			set {
				configuration.Container = value;
			}
		}

		public bool QuickLaunch {
			get { return configuration.QuickLaunch; }
			set {
				configuration.QuickLaunch = value;
			}
		}

		public bool QuickLeave {
			get { return configuration.QuickLeave; }
			set {
				configuration.QuickLeave = value;
			}
		}

		public void SaveConfig ( ) {
			// Persists the live offset and skew, scaled to millionths as Start expects;
			// FileMode.Create replaces the whole file.
			int value32 = (Int32) ( ntpClient.Skew * 1e6 );
			configuration.NTP.Offset = ntpClient.Offset;
			configuration.NTP.Skew = value32;

			using ( FileStream stream = new FileStream(configurationFileName, FileMode.Create) ) {
				ConfigurationSerializer.Serialize(stream, configuration);
			}
		}

		/// <summary>
		/// Gets the now.
		/// </summary>
		/// <value>The now.</value>
		public Double Now {
			// Now is the NTP client's synchronized time, whereas NowLocal reads uncorrected local
			// time through NTPTime.
			get { return ntpClient.Now.ToDouble; }
		}

		/// <summary>
		/// Gets the now local.
		/// </summary>
		/// <value>The now local.</value>
		public Double NowLocal {
			get { return NTPTime.Now.ToDouble; }
		}

		public IntPtr MjdAverage { get; set; }
		public IntPtr MjdMaximum { get; set; }
		public IntPtr MjdMinimum { get; set; }
		public IntPtr SynchronizationAverage { get; set; }
		public IntPtr SynchronizationMaximum { get; set; }
		public IntPtr SynchronizationMinimum { get; set; }
		public IntPtr SystemVisibility { get; set; }
		public IntPtr Pulse { get; set; }
		public IntPtr ClockVisibility { get; set; }
		public IntPtr ClockPulseVisibility { get; set; }
		public IntPtr SampleWaitTime { get; set; }
		public IntPtr SynchronizationWaitTime { get; set; }

		public IntPtr Logger {
			// Wraps the host's function pointer so the STUN, SNTP-appender and other callbacks can
			// call it; it must be set before any of them fire.
			set { logger = (LoggerDelegate) Marshal.GetDelegateForFunctionPointer(value, typeof(LoggerDelegate)); }
		}

		/// <summary>
		/// Every logger name is four characters wide.
		/// </summary>
		private static readonly log4net.ILog rootLog = LogManager.GetLogger("    ");
		private static readonly log4net.ILog chatLog = LogManager.GetLogger("Chat");
		private static readonly log4net.ILog tcpLog = LogManager.GetLogger(" TCP");
		private static readonly log4net.ILog udpLog = LogManager.GetLogger(" UDP");
		private static readonly log4net.ILog clockLog = LogManager.GetLogger(" CLK");
		private static readonly log4net.ILog gcLog = LogManager.GetLogger("  GC");

		/// <summary>
		/// Maps the host's numeric codes to a logger and severity; codes without a case are
		/// ignored.
		/// </summary>
		public void Log ( int level, string message ) {
			switch ( level ) {
				case 1:
					rootLog.Info(message);
					break;
				case 2:
					tcpLog.Info(message);
					break;
				case 3:
					udpLog.Info(message);
					break;
				case 9:
					udpLog.Debug(message);
					break;
				case 6:
					clockLog.Info(message);
					break;
				case 7:
					gcLog.Info(message);
					break;
				case 30:
					udpLog.Error(message);
					break;
				case 10:
					rootLog.Error(message);
					break;
				case 5:
					rootLog.Debug(message);
					break;
				case 20:
					tcpLog.Error(message);
					break;
				case 100:
					tcpLog.Debug(message);
					break;
				case 101:
					chatLog.Info(message);
					break;
				case 102:
					// Logs each newline-terminated segment as its own TCP debug line; text after
					// the last '\n' is not logged, and a message with no '\n' logs nothing.
					int instructionStart = 0;
					int instructionEnd = message.IndexOf('\n');
					while ( instructionEnd >= 0 ) {
						tcpLog.Debug(message.Substring(instructionStart, instructionEnd - instructionStart));
						instructionStart = instructionEnd + 1;  // skip \n
						instructionEnd = message.IndexOf('\n', instructionStart);
					}
					break;
			}
		}

		public void Analyse ( ) {
			// Starts the NAT analysis; its progress and final verdict arrive through
			// stunClient_Progress.
			stunClient.Request();
		}
		public void PTPSample ( Double t1, Double t2, Double t3, Double t4 ) {
			ntpClient.PTPSample(t1, t2, t3, t4);
		}

		public int CompareVersions ( string v1, string v2 ) {
			// Returns 1 when v1 is older than v2, -1 when it is newer and 0 when they are equal,
			// which is the reverse of the usual compare order.
			Version ver1 = Orbiter.Multiplayer.Version.Parse(v1);
			Version ver2 = Orbiter.Multiplayer.Version.Parse(v2);
			if ( ver1 < ver2 )
				return 1;
			if ( ver1 > ver2 )
				return -1;
			return 0;
		}
	}
}
