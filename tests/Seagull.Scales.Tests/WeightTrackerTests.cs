using System;

using Xunit;

namespace Seagull.Scales.Tests
{
	/// <summary>
	/// The spread of recent readings that judges stability on the PC, and its error paths.
	/// </summary>
	public class WeightTrackerTests
	{
		[Fact]
		public void SpreadIsAPercentOfTheLargestReadingInTheWindow()
		{
			WeightTracker tracker = new WeightTracker(10);
			// The window opens a second before the readings and closes a second after, so both
			// fall inside it.
			DateTime start = DateTime.Now.AddSeconds(-1);
			tracker.Add(new Weight(9.8, Weight.WeightUnits.Kilograms));
			tracker.Add(new Weight(10.0, Weight.WeightUnits.Kilograms));
			int count;
			// The spread is (10.0 - 9.8) / 10.0 = 2 percent, checked to six decimals.
			Assert.Equal(2.0, tracker.VarianceAmount(start, DateTime.Now.AddSeconds(1), out count), 6);
			Assert.Equal(2, count);
		}

		[Fact]
		public void TooFewReadingsOrNoneInTheWindowThrow()
		{
			WeightTracker tracker = new WeightTracker(10);
			int count;
			tracker.Add(new Weight(1, Weight.WeightUnits.Grams));
			// One reading is too few to give a spread.
			Assert.Throws<NotEnoughDataException>(() => tracker.VarianceAmount(DateTime.Now.AddSeconds(-1), DateTime.Now, out count));
			tracker.Add(new Weight(1, Weight.WeightUnits.Grams));
			// Two readings now exist, but this window lies wholly in the future.
			NoDataInTimeWindowException e = Assert.Throws<NoDataInTimeWindowException>(() => tracker.VarianceAmount(DateTime.Now.AddSeconds(1), DateTime.Now.AddSeconds(2), out count));
			Assert.False(string.IsNullOrEmpty(e.Message));
		}
	}
}
