/*
 * Keeps a fixed-size byte buffer of scale replies and sends every public parse call through it.
 * Each public parse does three things in order: Append adds the incoming bytes, a protected
 * byte-array parser scans Data, and UpdateDataBuffer drops the bytes up to the end of the reply
 * that parser located. Subclasses define the reply format by overriding the protected parsers. A
 * parser that leaves foundLength at 0 keeps the buffer intact, so a partial reply can complete on
 * a later call.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Seagull.Scales
{
    #region BinaryProtocol Class

    /// <summary>
    /// Base class for protocols whose replies are parsed as raw bytes.
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class BinaryProtocol : ProtocolBase
    {
        #region Private Fields

        /// <summary>
        /// Overwritten with the same value in the constructor before Data is sized from it.
        /// </summary>
        private int MaxDataLenght = 512;

        #endregion

        #region Constructors

        public BinaryProtocol(string name)
            : base(name)
        {
            MaxDataLenght = 512;
            // The length of Data is the capacity that Append works against, and Count marks how
            // much of it holds received bytes.
            Data = new byte[MaxDataLenght];
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the buffer of received bytes.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets or sets the number of valid bytes in the buffer.
        /// </summary>
        public int Count { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Subclasses override these byte-array parsers, and the base versions throw. An override
        /// reports the start and length of the reply it found through foundIndex and foundLength,
        /// so the caller can trim the buffer.
        /// </summary>
        protected virtual Weight ParseStableWeight(byte[] data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected virtual Weight ParseImmediateWeight(byte[] data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected virtual Weight ParseTareWeight(byte[] data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected virtual bool? ParseTareAcknowledgment(byte[] data, ref int foundIndex, ref int foundLength)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region Public Methods

        public override Weight ParseImmediateWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
        {
            // The delegate signature fits only the protected byte-array overload, so this binds to
            // that overload rather than to this public method.
            return ParseWeight(inBoundData, inBoundByteCount, new ParseWeightDelegate(ParseImmediateWeight), out netWeight, out grossWeight, out tareWeight);
        }

        public override Weight ParseStableWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
        {
            return ParseWeight(inBoundData, inBoundByteCount, new ParseWeightDelegate(ParseStableWeight), out netWeight, out grossWeight, out tareWeight);
        }

        public override Weight ParseTareWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
        {
            return ParseWeight(inBoundData, inBoundByteCount, new ParseWeightDelegate(ParseTareWeight), out netWeight, out grossWeight, out tareWeight);
        }

        public override bool? ParseTareAcknowledgment(byte[] inBoundData, int inBoundByteCount)
        {
            // Follows the same append, parse and trim sequence as ParseWeight, with a nullable
            // bool result that is logged as "null" when it has no value.
            Append(inBoundData, inBoundByteCount);
            int foundIndex = 0;
            int foundLength = 0;
            bool? result = ParseTareAcknowledgment(Data, ref foundIndex, ref foundLength);
            LogUtility.TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Parsing Tare Acknowledgment: {0}\nResult: {1}",
                new object[] { Data, !result.HasValue ? "null" : result.ToString() });
            UpdateDataBuffer(foundIndex, foundLength);
            return result;
        }

        public override void ClearDataBuffer()
        {
            // Only the count is reset; Append writes from Count onward, so the stale bytes in Data
            // are overwritten.
            Count = 0;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared body of the three public weight parsers. foundIndex and foundLength start at 0,
        /// so a parser that finds nothing and leaves them alone causes no trimming.
        /// </summary>
        private Weight ParseWeight(byte[] inBoundData, int inBoundByteCount, ParseWeightDelegate parseWeight, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
        {
            Append(inBoundData, inBoundByteCount);
            int foundIndex = 0;
            int foundLength = 0;
            Weight parsedWeight = parseWeight(Data, ref foundIndex, ref foundLength, out netWeight, out grossWeight, out tareWeight);
            LogUtility.TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Parsing weight: {0}\nResult: {1}",
                new object[] { Data, parsedWeight == null ? "null" : parsedWeight.Value.ToString() + Weight.GetLocalizedUnitName(parsedWeight.Units) });
            UpdateDataBuffer(foundIndex, foundLength);
            return parsedWeight;
        }

        /// <summary>
        /// Never grows Data; when the new bytes do not fit, the oldest bytes are dropped so the
        /// newest ones survive. Example with capacity 512: Count 500 plus 20 new bytes gives
        /// totalCount 520 and keepCount 492. Bytes 8..499 move to 0..491, and the 20 new bytes then
        /// fill 492..511.
        /// </summary>
        private void Append(byte[] inBoundData, int inBoundByteCount)
        {
            int destination, source;
            int totalCount = Count + inBoundByteCount;
            int capacity = Data.GetLength(0);
            int keepCount;
            if (totalCount > capacity)
            {
                if (inBoundByteCount < capacity)
                {
                    // Drop the oldest bytes to make room for the new ones
                    keepCount = capacity - inBoundByteCount;
                    if (Count > keepCount)
                    {
                        destination = 0;
                        source = Count - keepCount;
                        Count = keepCount;
                        for (; keepCount > 0; keepCount--)
                        {
                            Data[destination++] = Data[source++];
                        }
                    }
                }
                else
                {
                    // The input alone fills the buffer or more, so nothing old is kept and only
                    // its last capacity bytes are copied. For 600 bytes in: copyCount is 512 and
                    // source is 88.
                    Count = 0;
                }
            }

            int copyCount = capacity - Count;
            if (copyCount > inBoundByteCount)
            {
                copyCount = inBoundByteCount;
                source = 0;
            }
            else
            {
                source = inBoundByteCount - copyCount;
            }
            destination = Count;
            Count += copyCount;
            for (; copyCount > 0; copyCount--)
            {
                Data[destination++] = inBoundData[source++];
            }
        }

        /// <summary>
        /// Shifts the bytes after the parsed reply to the front, which also discards everything
        /// before foundIndex. Example: Count 30, foundIndex 5 and foundLength 18 give source 23 and
        /// remaining 7, so bytes 23..29 move to 0..6 and Count becomes 7. A reply end past Count
        /// clamps Count to 0.
        /// </summary>
        private void UpdateDataBuffer(int foundIndex, int foundLength)
        {
            if (foundIndex >= 0 && foundLength > 0)
            {
                // Remove everything up to the end of the parsed reply
                int source = foundIndex + foundLength;
                int destination = 0;
                int remaining = Count - source;
                Count = remaining >= 0 ? remaining : 0;
                for (; remaining > 0; remaining--)
                {
                    Data[destination++] = Data[source++];
                }
            }
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            BinaryProtocol dst = null;
            return Clone(ref dst);
        }

        /// <summary>
        /// Callers can pass in an existing instance; when dst is null, a BinaryProtocol with the
        /// same Name is created.
        /// </summary>
        protected object Clone(ref BinaryProtocol dst)
        {
            if (dst == null)
            {
                dst = new BinaryProtocol(Name);
            }
            // A ref argument must have exactly the parameter type, so the instance goes through a
            // ProtocolBase local.
            ProtocolBase baseDst = dst;
            base.Clone(ref baseDst);
            return dst;
        }

        #endregion

        private delegate Weight ParseWeightDelegate(byte[] data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight);
    }

    #endregion
}
