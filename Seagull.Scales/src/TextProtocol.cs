using System;
using System.Xml.Serialization;

using System.Diagnostics;
using System.ComponentModel;

namespace Seagull.Scales
{
	/// <summary>
	/// Parses ASCII replies: input is accumulated across reads until a derived parser finds a
	/// complete reply.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	[DesignerCategory("code")]
	public class TextProtocol : ProtocolBase
	{
		/// <summary>
		/// Unconsumed text from earlier reads; a reply split over several reads is joined here.
		/// </summary>
		private string _data = string.Empty;

		/// <summary>
		/// Cap on unmatched buffered text, so a stream that never matches cannot grow it without
		/// limit.
		/// </summary>
		private const int MaxDataLenght = 512;

		protected const char CR = '\r';
		protected const char LF = '\n';

		private delegate Weight ParseWeightDelegate(string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight);

		/// <summary>
		/// Initializes a new instance of the <see cref="TextProtocol"/> class.
		/// </summary>
		/// <param name="name">Name of the protocol.</param>
		public TextProtocol(string name)
			: base(name)
		{
		}

		#region Data members

		/// <summary>
		/// Parses the stable value of the weight.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="foundIndex">Index of the found.</param>
		/// <param name="foundLength">Length of the found.</param>
		/// <param name="netWeight">Subordinate net weight if present
		/// else <code>null</code>.</param>
		/// <param name="grossWeight">Subordinate gross weight if present
		/// else <code>null</code>.</param>
		/// <param name="tareWeight">Subordinate tare weight if present
		/// else <code>null</code>.</param>
		/// <returns>Summary of protocol's response weight if successful, else <code>null</code>.</returns>
		protected virtual Weight ParseStableWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Parses the immediate value of the weight.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="foundIndex">Index of the found.</param>
		/// <param name="foundLength">Length of the found.</param>
		/// <param name="netWeight">Subordinate net weight if present
		/// else <code>null</code>.</param>
		/// <param name="grossWeight">Subordinate gross weight if present
		/// else <code>null</code>.</param>
		/// <param name="tareWeight">Subordinate tare weight if present
		/// else <code>null</code>.</param>
		/// <returns>Summary of protocol's response weight if successful, else <code>null</code>.</returns>
		protected virtual Weight ParseImmediateWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Parses the tare value of the weight.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="foundIndex">Index of the found.</param>
		/// <param name="foundLength">Length of the found.</param>
		/// <param name="netWeight">Subordinate net weight if present
		/// else <code>null</code>.</param>
		/// <param name="grossWeight">Subordinate gross weight if present
		/// else <code>null</code>.</param>
		/// <param name="tareWeight">Subordinate tare weight if present
		/// else <code>null</code>.</param>
		/// <returns>Weight read from acknowledgment if successful else <code>null</code>.</returns>
		protected virtual Weight ParseTareWeight(string data, ref int foundIndex, ref int foundLength, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Parses the tare acknowledgment.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="foundIndex">Index of the found.</param>
		/// <param name="foundLength">Length of the found.</param>
		/// <returns>
		/// <code>True</code> if successful.
		/// <code>False</code> if failed.
		/// <code>Null</code> if need more data.
		/// </returns>
		protected virtual bool? ParseTareAcknowledgment(string data, ref int foundIndex, ref int foundLength)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override Weight ParseImmediateWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			return ParseWeight(inBoundData, inBoundByteCount, ParseImmediateWeight, out netWeight, out grossWeight, out tareWeight);
		}

		public override Weight ParseStableWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			return ParseWeight(inBoundData, inBoundByteCount, ParseStableWeight, out netWeight, out grossWeight, out tareWeight);
		}

		public override Weight ParseTareWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			return ParseWeight(inBoundData, inBoundByteCount,ParseTareWeight, out netWeight, out grossWeight, out tareWeight);
		}

		private Weight ParseWeight(byte[] inBoundData, int inBoundByteCount, ParseWeightDelegate parseWeight, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			// Appends before parsing so the parser sees earlier partial data too.
			_data += System.Text.Encoding.ASCII.GetString(inBoundData, 0, inBoundByteCount);
			// Zero length after the call means nothing was found, and the buffer is only trimmed.
			int foundIndex = 0, foundLength = 0;
			Weight weight = parseWeight(_data, ref foundIndex, ref foundLength, out netWeight, out grossWeight, out tareWeight);

			LogUtility.TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Parsing weight: {0}\nResult: {1}", _data, weight == null ? "null" : weight.Value + Weight.GetLocalizedUnitName(weight.Units));

			//	Consume the incoming data string
			UpdateDataBuffer(foundIndex, foundLength);

			return weight;
		}

		public override bool? ParseTareAcknowledgment(byte[] inBoundData, int inBoundByteCount)
		{
			_data += System.Text.Encoding.ASCII.GetString(inBoundData, 0, inBoundByteCount);
			int foundIndex = 0, foundLength = 0;
			bool? success = ParseTareAcknowledgment(_data, ref foundIndex, ref foundLength);

			LogUtility.TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Parsing Tare Acknowledgment: {0}\nResult: {1}", _data, !success.HasValue ? "null" : success.ToString());

			//	Consume incoming data string
			UpdateDataBuffer(foundIndex, foundLength);

			return success;
		}

		/// <summary>
		/// On a match drops everything up to the end of the match, including any garbage before it;
		/// otherwise keeps only the last 512 chars. With 600 unmatched chars, the first 88 are
		/// dropped.
		/// </summary>
		private void UpdateDataBuffer(int foundIndex, int foundLength)
		{
			if (foundLength > 0)
			{
				//
				//	Found string starting at foundIndex with length foundLength
				//
				_data = _data.Substring(foundIndex + foundLength);
			}
			else
			{
				//
				//	No string found ... discard all but the last MaxDataLenght chars
				//
				if (_data.Length > MaxDataLenght)
				{
					_data = _data.Substring(_data.Length - MaxDataLenght);
				}
			}
		}

		/// <summary>
		/// Call when switching commands so stale text from a previous reply is not parsed as the
		/// new one.
		/// </summary>
		public override void ClearDataBuffer()
		{
			_data = string.Empty;
		}
		#endregion Data members

		#region ICloneable Members

		public override object Clone()
		{
			TextProtocol protocol = null;
			return Clone(ref protocol);
		}

		/// <summary>
		/// Creates a TextProtocol when dst is null so the copy keeps the derived type; the text
		/// buffer is not copied.
		/// </summary>
		protected object Clone(ref TextProtocol dst)
		{
			if (dst == null)
			{
				dst = new TextProtocol(Name);
			}
			ProtocolBase pb = dst;
			base.Clone(ref pb);
			return dst;
		}

		#endregion
	}
}
