namespace Meldator.NeoRetroBox {
	/// <summary>
	/// The different ways that the texture can be synced to the network.
	/// </summary>
	public enum NetworkSyncMethod {
		/// <summary>
		/// Performance, Quality and BandwidthThrottled trade speed, image fidelity and network use
		/// against each other.
		/// </summary>
		Performance,
		Quality,
		BandwidthThrottled
	}
}
