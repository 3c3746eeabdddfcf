namespace Seagull.BtSystem.Setup {
	using Seagull.BtSystem.Support;

	/// <summary>
	/// Indicate if the service is still running.
	/// </summary>
	public enum ServiceStatus {
		/// <summary>
		/// Running is first, so default(ServiceStatus) is Running; ServiceInformation sets Stopped
		/// itself.
		/// </summary>
		Running, Stopped
	}
	/// <summary>
	/// Show if the connection is connected or not.
	/// </summary>
	public enum ConnectionStatus {
		/// <summary>
		/// Connected is the default value; ConnectionInformation treats every other value as not
		/// connected.
		/// </summary>
		Connected, NotConnected
	}
}
