using System;

namespace Orbiter.Multiplayer.Client {
	/// <summary>
	/// One step of a NAT analysis: a progress line while the tests run, or, at the end, no line
	/// and the network type found.
	/// </summary>
	public class STUNResponse : EventArgs {
		public string ProgressMessage { get; set; }
		public STUNNetworkType NetworkType { get; set; }
	}
}
