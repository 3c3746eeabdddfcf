using System;
using System.Text;

using FakeScale;
using Xunit;

namespace Seagull.Scales.Tests
{
	/// <summary>
	/// The catalogue and the parsing rules of the protocols.
	/// </summary>
	public class ProtocolTests
	{
		/// <summary>
		/// The entry is found by class name and cloned, so parsing state in a test never touches
		/// the shared catalogue entry. An unknown name throws ArgumentException carrying the name.
		/// </summary>
		private static IScale Create(string className)
		{
			foreach (ProtocolBase entry in ProtocolHelper.SupportedProtocols.Values)
			{
				if (entry.GetType().Name == className)
				{
					return (IScale)entry.Clone();
				}
			}
			throw new ArgumentException(className);
		}

		/// <summary>
		/// Only the displayed weight is returned. Net, gross and tare are discarded.
		/// </summary>
		private static Weight Parse(IScale protocol, string reply)
		{
			Weight net, gross, tare;
			byte[] data = Encoding.ASCII.GetBytes(reply);
			return protocol.ParseImmediateWeight(data, data.Length, out net, out gross, out tare);
		}

		[Fact]
		public void CatalogueHoldsEveryProtocolByNameAndClonesKeepTheirType()
		{
			Assert.IsType<MT_SICS_0>(ProtocolHelper.DefaultProtocol);
			// Adding or removing a protocol changes this count.
			Assert.Equal(18, ProtocolHelper.SupportedProtocols.Count);
			foreach (var entry in ProtocolHelper.SupportedProtocols)
			{
				ProtocolBase clone = (ProtocolBase)entry.Value.Clone();
				Assert.Equal(entry.Key, clone.Name);
				Assert.Equal(entry.Value.GetType(), clone.GetType());
				Assert.Equal(entry.Value.ImmediateWeightCommand, clone.ImmediateWeightCommand);
			}
		}

		/// <summary>
		/// CurrentUnit is set to Kilograms before each parse. A reply that names its unit overrides
		/// it. The Digi162 reply names none, so its kilograms come from CurrentUnit. In these rows,
		/// "S S" goes with stable and "S D" and a trailing "?" with unstable.
		/// </summary>
		[Theory]
		[InlineData("MT_SICS_0", "S S      12.34 g\r\n", 12.34, Weight.WeightUnits.Grams, true)]
		[InlineData("MT_SICS_1", "S D     -1.500 kg\r\n", -1.5, Weight.WeightUnits.Kilograms, false)]
		[InlineData("ToledoPS60", "S S    0.750 pounds\r\n", 0.75, Weight.WeightUnits.Pounds, true)]
		[InlineData("OhausAdventurerPro", "    12.34 kg ?\r\n", 12.34, Weight.WeightUnits.Kilograms, false)]
		[InlineData("RiceLakeTP", "    12.34 LB S\r\n", 12.34, Weight.WeightUnits.Pounds, true)]
		[InlineData("RiceLake520", "-   12.34  G U\r\n", -12.34, Weight.WeightUnits.Grams, false)]
		[InlineData("SMA_Standard", "\n 1G     12.34lb \r", 12.34, Weight.WeightUnits.Pounds, true)]
		[InlineData("Fairbanks2455", "12.34 lb GR  \r\n\x04", 12.34, Weight.WeightUnits.Pounds, true)]
		[InlineData("Digi162", "@B\r   12.34\r\n", 12.34, Weight.WeightUnits.Kilograms, true)]
		[InlineData("Ohaus3000Series", "  12.34 gN \r\n", 12.34, Weight.WeightUnits.Grams, true)]
		[InlineData("Ohaus5000Series", "- 1.50 kgG?\r\n", -1.5, Weight.WeightUnits.Kilograms, false)]
		[InlineData("Ohaus7000Series", "  2.5 lbN \r\n", 2.5, Weight.WeightUnits.Pounds, true)]
		[InlineData("OhausNav", "  2.5 ozN?\r\n", 2.5, Weight.WeightUnits.Ounces, false)]
		[InlineData("OhausAdventurer", "-12.34g\r\n", -12.34, Weight.WeightUnits.Grams, false)]
		[InlineData("OhausCHBx11", "1.5oz t\r\n", 1.5, Weight.WeightUnits.TroyOunces, false)]
		[InlineData("NCI", "\n12.34lb\r\nS0\r\x03", 12.34, Weight.WeightUnits.Pounds, false)]
		public void EachTextProtocolParsesItsScalesReply(string className, string reply, double value, Weight.WeightUnits units, bool stable)
		{
			IScale protocol = Create(className);
			protocol.CurrentUnit = Weight.WeightUnits.Kilograms;
			Weight weight = Parse(protocol, reply);
			Assert.NotNull(weight);
			Assert.Equal(value, weight.Value, 6);
			Assert.Equal(units, weight.Units);
			Assert.Equal(stable, protocol.IsLastParsedWeightStable());
		}

		[Fact]
		public void ReplyIsJoinedAcrossReadsAndOlderTextIsDropped()
		{
			// A partial reply gives null and is kept. The next read completes it as "S S 1.25 kg",
			// and the "noise" before "S S" is dropped. Once the reply is consumed, an empty read
			// gives null again.
			IScale protocol = Create("MT_SICS_0");
			Assert.Null(Parse(protocol, "noise S S   1."));
			Assert.Equal(1.25, Parse(protocol, "25 kg\r\n").Value);
			Assert.Null(Parse(protocol, ""));
		}

		[Fact]
		public void NetStatusFillsNetOrGrossAndTheDisplayedWeightIsReturned()
		{
			IScale protocol = Create("SMA_Standard");
			Weight net, gross, tare;
			// With net status, the displayed -1.5 fills net, gross stays null, and the net weight
			// is reported as not stable.
			byte[] data = Encoding.ASCII.GetBytes("\n 1NM   -1.500kg \r");
			Weight raw = protocol.ParseImmediateWeight(data, data.Length, out net, out gross, out tare);
			Assert.Equal(-1.5, raw.Value);
			Assert.Equal(-1.5, net.Value);
			Assert.Null(gross);
			Assert.False(protocol.IsLastParsedNetWeightStable());

			data = Encoding.ASCII.GetBytes("\n 1T      5.00lb \r");
			// A tare reply takes its unit from the reply, so pounds here.
			raw = protocol.ParseTareWeight(data, data.Length, out net, out gross, out tare);
			Assert.Equal(5.0, tare.Value);
			Assert.Equal(Weight.WeightUnits.Pounds, raw.Units);
		}

		[Fact]
		public void ErrorRepliesGiveNoWeight()
		{
			Assert.Null(Parse(Create("RiceLakeTP"), "+   12.34LBGE\r\n"));
			Assert.Null(Parse(Create("OhausAdventurer"), "ES\r\n"));
			Assert.Null(Parse(Create("NCI"), "\n^^^^^\r\nS0\r\x03"));
			Assert.Null(Parse(Create("Digi162"), "@R\r   12.34\r\n"));
		}

		[Fact]
		public void TareAcknowledgmentAndScaleTareChoice()
		{
			// Of these three protocols only MT_SICS_1 can use the scale's own tare.
			IScale sics = Create("MT_SICS_1");
			Assert.True(sics.CanUseScaleTare());
			Assert.False(Create("MT_SICS_0").CanUseScaleTare());
			Assert.False(Create("RiceLakeTP").CanUseScaleTare());

			// An acknowledgment split across reads gives null until its line ends, then true.
			byte[] data = Encoding.ASCII.GetBytes("T S     100.00");
			Assert.Null(sics.ParseTareAcknowledgment(data, data.Length));
			data = Encoding.ASCII.GetBytes(" g\r\n");
			Assert.True(sics.ParseTareAcknowledgment(data, data.Length));

			IScale riceLake = Create("RiceLakeTP");
			data = Encoding.ASCII.GetBytes("E01\r\n");
			Assert.False(riceLake.ParseTareAcknowledgment(data, data.Length));

			IScale janner = Create("JannerOnline");
			data = Encoding.ASCII.GetBytes("<01>\r\n<00>");
			Assert.True(janner.ParseTareAcknowledgment(data, data.Length));
			data = Encoding.ASCII.GetBytes("<07>\r\n");
			Assert.False(janner.ParseTareAcknowledgment(data, data.Length));
		}

		[Fact]
		public void JannerFrameWithBadChecksumIsDroppedAndTheNextOneRead()
		{
			IScale janner = Create("JannerOnline");
			string good = FakeScaleServer.JannerFrame(12.5, 2.5, "kg");
			// Changes character 55 to a different digit ('9' becomes '0', anything else becomes
			// '9'), so the checksum no longer matches.
			string bad = good.Substring(0, 55) + (good[55] == '9' ? '0' : '9') + good.Substring(56);
			Assert.Null(Parse(janner, bad + "\r\n"));
			Weight net, gross, tare;
			byte[] data = Encoding.ASCII.GetBytes(good + "\r\n");
			// Net 10.0 is gross 12.5 minus tare 2.5.
			Assert.Equal(10.0, janner.ParseStableWeight(data, data.Length, out net, out gross, out tare).Value);
			Assert.Equal(12.5, gross.Value);
			Assert.Equal(2.5, tare.Value);
			Assert.True(janner.IsLastParsedNetWeightStable());
		}

		[Fact]
		public void ScanvaegtFrameWithBadChecksumGivesNothing()
		{
			IScale scanvaegt = Create("Scanvaegt");
			Weight net, gross, tare;
			byte[] frame = FakeScaleServer.ScanvaegtFrame(1234.5, 100, "lb");
			// Flipping the low bit of byte 15 breaks the checksum, so net and tare stay null.
			frame[15] ^= 0x01;
			scanvaegt.ParseImmediateWeight(frame, frame.Length, out net, out gross, out tare);
			Assert.Null(net);
			Assert.Null(tare);

			frame = FakeScaleServer.ScanvaegtFrame(1234.5, 100, "lb");
			scanvaegt.ParseImmediateWeight(frame, frame.Length, out net, out gross, out tare);
			// Net 1134.5 is 1234.5 minus the 100 tare.
			Assert.Equal(1134.5, net.Value, 6);
			Assert.Equal(Weight.WeightUnits.Pounds, net.Units);
			Assert.Equal(100.0, tare.Value, 6);
		}
	}
}
