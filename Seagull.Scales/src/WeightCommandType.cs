namespace Seagull.Scales
{
	/// <summary>
	/// The kind of command that is polled for weights.
	/// </summary>
	public enum WeightCommandType
	{
		StableWeight,
		ImmediateWeight
	}
}
