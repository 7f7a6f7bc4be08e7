namespace Orbiter.Multiplayer.Client {
	/// <summary>
	/// The way to the internet as the tests of RFC 3489 find it.
	/// </summary>
	public enum STUNNetworkType {
		/// <summary>
		/// Test I got no answer: no UDP gets through at all.
		/// </summary>
		Unknown,
		OpenInternet,
		OpenInternetFirewall,
		FullCone,
		RestrictedCone,
		PortRestricted,
		Symmetric,
		/// <summary>
		/// Test I to the alternate server, after test II, got no answer.
		/// </summary>
		Undetermined
	}
}
