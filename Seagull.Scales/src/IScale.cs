namespace Seagull.Scales
{
	/// <summary>
	/// What ScaleCommunicator asks of a protocol: its commands, the parsing of the replies, and
	/// the stability of the last parsed reply.
	/// </summary>
	public interface IScale
	{
		Weight.WeightUnits CurrentUnit { get; set; }

		bool HasStableWeightCommand { get; }
		bool HasImmediateWeightCommand { get; }
		bool HasTareCommand { get; }
		bool HasClearTareWeightCommand { get; }
		bool HasGetTareWeightCommand { get; }
		bool HasInitializeCommand { get; }

		byte[] StableWeightCommand { get; set; }
		byte[] ImmediateWeightCommand { get; set; }
		byte[] TareCommand { get; set; }
		byte[] ClearTareWeightCommand { get; set; }
		byte[] GetTareWeightCommand { get; set; }
		byte[] InitializeCommand { get; set; }

		Weight ParseImmediateWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight);
		Weight ParseStableWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight);
		Weight ParseTareWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight);
		bool? ParseTareAcknowledgment(byte[] inBoundData, int inBoundByteCount);

		bool IsLastParsedWeightStable();
		bool IsLastParsedNetWeightStable();
		bool IsLastParsedGrossWeightStable();

		bool CanUseScaleTare();
	}
}
