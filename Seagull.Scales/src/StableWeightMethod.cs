namespace Seagull.Scales
{
	/// <summary>
	/// Who judges stability when weights are captured automatically: the scale (its stable weight
	/// command) or the PC (the spread of recent readings).
	/// </summary>
	public enum StableWeightMethod
	{
		UseScale,
		UsePC
	}
}
