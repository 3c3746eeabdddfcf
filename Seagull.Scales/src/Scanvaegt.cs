/*
 * Decodes a framed binary weight reply from a scale polled with the single byte 0x50. The parser
 * finds the last STX-to-ETX frame in the buffer, checks its length and XOR checksum, and reads
 * weight, tare, units and stability from fixed offsets. Results come back through the out weights
 * and a stored stability flag, which all four stability queries return. The return value itself is
 * null.
 */
using System;
using System.Text;

namespace Seagull.Scales
{
    #region Scanvaegt Class

    /// <summary>
    /// Scanvaegt Binary Protocol.
    /// </summary>
    public class Scanvaegt : BinaryProtocol
    {
        /// <summary>
        /// Set only when a frame fully decodes, so a rejected frame leaves the value from the
        /// previous one.
        /// </summary>
        private    bool _isLastParsedWeightStable;

        public Scanvaegt()
            : base("Scanvaegt CSO")
        {
            ImmediateWeightCommand = new byte[] { 0x50 };
        }

        protected override Weight ParseImmediateWeight(byte[] data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
        {
            netWeight = null;
            grossWeight = null;
            tareWeight = null;

            // Scans back from the newest byte for the last ETX. If there is none, the ETX is at
            // index 0, or no STX precedes it, foundLength stays 0 and the buffer is kept.
            var c = Count - 1;
            for (; c >= 0 && Data[c] != 0x03; c--)
            {
                // Find ETX (End of Text)
            }

            if (c > 0)
            {
                var i = c - 1;
                for (; i >= 0 && Data[i] != 0x02; i--)
                {
                    // Find STX (Start of Text)
                }

                if (i >= 0)
                {
                    // The span is reported even when its length or checksum is then rejected, so
                    // BinaryProtocol still discards those bytes.
                    foundIndex = i;
                    foundLength = c - i + 1;
                    if (foundLength == 18)
                    {
                        byte calculatedCheckSum = data[foundIndex + 1];
                        // XORs frame bytes 1 through 14; bytes 15 and 16 carry its high and low
                        // nibbles, each plus 64. For example, 0x5A must arrive as 0x45 then 0x4A,
                        // and byte 17 is the ETX.
                        for (int x = 2; x < foundLength - 3; x++)
                        {
                            calculatedCheckSum = (byte)(calculatedCheckSum ^ data[foundIndex + x]);
                        }

                        byte calculatedCheckSumMsb = (byte)((calculatedCheckSum >> 4) + 64);
                        byte calculatedCheckSumLsb = (byte)((calculatedCheckSum & 0x0f) + 64);
                        if ((calculatedCheckSumMsb == data[foundIndex + 15]) && (calculatedCheckSumLsb == data[foundIndex + 16]))
                        {
                            byte scaleStatus = data[foundIndex + 1];

                            // A frame whose status byte has bit 0x40 set is passed over without
                            // decoding.
                            if ((scaleStatus & 0x40) == 0x00)
                            {
                                // Byte 8 is an ASCII digit giving a power of ten, and bytes 3..7
                                // hold five digits. Example: digits 01234 with byte 8 = 0x32 give
                                // 1234 × 100 / 1000 = 123.4. A byte 9 of 0x31 negates the value.
                                double decimalValue = Math.Pow(10, data[foundIndex + 8] - 0x30);
                                byte decimalSign = data[foundIndex + 9];
                                string stringValue = System.Text.Encoding.ASCII.GetString(data, foundIndex + 3, 5);
                                // A non-numeric field makes int.Parse throw. The catch keeps any
                                // weight already assigned and leaves the stability flag unchanged.
                                try
                                {
                                    double weigthValue = (int.Parse(stringValue) * decimalValue) / 1000;
                                    if (decimalSign == 0x31)
									{
                                        weigthValue = weigthValue * -1;
									}
                                    Weight.WeightUnits units = Weight.WeightUnits.Kilograms;
                                    // Status bit 0x01 selects pounds over kilograms, bit 0x08
                                    // selects net over gross, and bit 0x20 marks the reading
                                    // stable.
                                    if ((scaleStatus & 0x01) == 0x01)
                                    {
                                        units = Weight.WeightUnits.Pounds;
                                    }

                                    if ((scaleStatus & 0x08) == 0x00)
                                    {
                                        grossWeight = new Weight(weigthValue, units);
                                    }
                                    else
                                    {
                                        netWeight = new Weight(weigthValue, units);
                                    }

                                    // Tare comes from bytes 10..14 with the same scaling and
                                    // units, but the sign byte is not applied to it.
                                    stringValue = System.Text.Encoding.ASCII.GetString(data, foundIndex + 10, 5);
                                    weigthValue = (int.Parse(stringValue) * decimalValue) / 1000;
                                    tareWeight = new Weight(weigthValue, units);

                                    _isLastParsedWeightStable = (scaleStatus & 0x20) != 0x00;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// All four stability queries return the same flag, because a frame carries a single
        /// stability bit.
        /// </summary>
        public override bool IsLastParsedWeightStable()
        {
            return _isLastParsedWeightStable;
        }

        public override bool IsLastParsedNetWeightStable()
        {
            return _isLastParsedWeightStable;
        }

        public override bool IsLastParsedGrossWeightStable()
        {
            return _isLastParsedWeightStable;
        }

        public override bool IsLastParsedTareWeightStable()
        {
            return _isLastParsedWeightStable;
        }

        public override bool CanUseScaleTare()
        {
            // Setting Canuse tare to true to get the GetnetMethod to find the specialized method
            // that populates the protocols Tare weight. Scanvaegt is the only protocol that
            // does it this way.
            // Prior to this change Tare weights were always null for this scale
            return true; 
        }
        #region ICloneable Members
        public override object Clone()
        {
            Scanvaegt dst = null;
            return GenericClone<Scanvaegt>(ref dst);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        protected void TestProtocol()
        {
        }
        #endregion
    }

    #endregion
}
