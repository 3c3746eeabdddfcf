namespace Seagull.Scales
{
	/// <summary>
	/// How a tare is taken: Default lets the protocol decide (CanUseScaleTare), UseScale sends
	/// the scale's own commands, Simulate keeps the tare in software.
	/// </summary>
	public enum TareMethod
	{
		Default,
		UseScale,
		Simulate
	}
}
