using System.Diagnostics;

namespace Seagull.Scales
{
	/// <summary>
	/// Defines the DIGI DI-162 series protocol.
	/// </summary>
	public class Digi162 : Generic
	{

		#region Private Const Fields

		/// <summary>
		/// The two characters before CR are status and weight-condition bytes; the weight may have
		/// '-', '+' or leading spaces, and only '-' fills Sign.
		/// </summary>
		private const string pattern = @"(?:(?<Status>.)(?<WeightCondition>.)" + @"\x0D" + @"(?:(?:(?<Sign>-)|\x20*|\+)?(?<Weight>" + NumberPattern + ")))" + CommandEndPattern;

		private const string WeightConditionFieldName = "WeightCondition";

		#endregion Private Const Fields


		#region Constructors

		/// <summary>
		/// Constructor 
		/// - Set protocol Name
		/// - Set command and response patterns
		/// </summary>
		public Digi162()
			: base("DIGI DI-162 series") {

			// Unknown EnqCommand (ENQ: 0x05)
			ImmediateWeightCommand = new byte[]{ 0x05 };

			ImmediateWeightResponsePattern = pattern;

			// Registering these groups makes the base parser keep their captures for the flag
			// helpers below.
			GroupsToMatch.Add(StatusFieldName, null);
			GroupsToMatch.Add(WeightConditionFieldName, null);
		}

		#endregion Constructors

		private bool GetStatusFlag(out byte statusFlag)
		{
			bool flagFound = false;
			statusFlag = 0;
			System.Text.RegularExpressions.Group g = null;
			if (GroupsToMatch.TryGetValue(StatusFieldName, out g) &&
				g != null && g.Success)
			{
				byte[] bytes = System.Text.Encoding.ASCII.GetBytes(g.Value);
				statusFlag = bytes[0];
				// A flag is valid only when its top two bits are 01, meaning a byte from 0x40 to
				// 0x7F.
				flagFound = ((statusFlag & 0xc0) == 0x40);
			}
			return flagFound;
		}

		private bool GetWeightConditionFlag(out byte weightConditionFlag)
		{
			bool flagFound = false;
			weightConditionFlag = 0;
			System.Text.RegularExpressions.Group g = null;
			if (GroupsToMatch.TryGetValue(WeightConditionFieldName, out g) &&
				g != null && g.Success)
			{
				byte[] bytes = System.Text.Encoding.ASCII.GetBytes(g.Value);
				weightConditionFlag = bytes[0];
				flagFound = ((weightConditionFlag & 0xc0) == 0x40);
			}
			return flagFound;
		}

		protected override Weight ParseImmediateWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			bool validDataParsed = false;

			Weight parsedWeight = base.ParseImmediateWeight(data, ref foundIndex, ref foundLength, out netWeight, out grossWeight, out tareWeight);
			byte weightConditionFlag;
			// Bits 0x10 and 0x08 of the condition byte each reject the reading, even if the base
			// parse succeeded.
			if (parsedWeight != null &&
				GetWeightConditionFlag(out weightConditionFlag) &&
				((weightConditionFlag & 0x10) != 0x10) &&
				((weightConditionFlag & 0x08) != 0x08))
			{
				validDataParsed = true;
			}
			return validDataParsed ? parsedWeight : null;
		}

		public override bool IsLastParsedWeightStable()
		{
			bool stable = false;
			byte weightConditionFlag;
			if (GetWeightConditionFlag(out weightConditionFlag))
			{
				// Bit 0x02 of the condition byte marks stability; with no valid condition byte the
				// reading counts as unstable.
				stable = ((weightConditionFlag & 0x02) == 0x02);
			}
			return stable;
		}


		/// <summary>
		/// Returns a cloned instance of the current <see cref="Digi162"/> object.
		/// </summary>
		/// <returns>
		/// A cloned instance of the current <see cref="Digi162"/> object.
		/// </returns>
		public override object Clone() 
		{
			// The typed null local selects Digi162 as the clone type.
			Digi162 clonedObject=null;
			return GenericClone(ref clonedObject);
		}

		/// <summary> 
		/// Test protocol by calling all functions and forcing marshaling of
		/// protocol object after deserialization either from a file or memory.
		/// </summary>
		[Conditional("DEBUG")]
		protected void TestProtocol()
		{
				CurrentUnit = Seagull.Scales.Weight.WeightUnits.Pounds;
				CurrentUnit = Weight.WeightUnits.Kilograms;
		}
	}
}
