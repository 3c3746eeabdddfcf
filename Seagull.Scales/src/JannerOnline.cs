using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Seagull.Scales {
	/// <summary>
	/// Janner scale term online-mode
	/// 
	/// Notes:
	/// Janner-Waage K4NT-XK-A sets Bit 371.0 to 1 when scale is Online Mode.
	/// This is not supported at this time.
	/// </summary>
	[Serializable()]
	[DesignerCategoryAttribute("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class JannerOnline : TextProtocol {
		/// <summary>
		/// Stored in _lastErrorCode when the two code characters are not both digits, so it never
		/// equals the success code 0.
		/// </summary>
		private const int ErrorCodeNotValid = -1;
		
		/// <summary>
		/// Result of classifying the last framed response in the buffer; InvalidData means the
		/// whole buffer up to the last '&gt;' is to be dropped.
		/// </summary>
		private enum ResponseTypeEnum
		{
			Success,
			Incomplete,
			Error,
			InvalidData,
			WeightData
		}
		/// <summary>
		/// One flag backs every stability query, so net, gross and tare always report the same
		/// stability.
		/// </summary>
		private bool	_isLastParsedWeightStable;
		private int		_lastErrorCode;
		private CRCTool _crcTool;		

		#region Constructors

		/// <summary>
		/// Constructor
		/// - Init protocol name
		/// - Set Initialize command
		/// - Set weight read commands
		/// </summary>
		public JannerOnline()
			: base("Janner Waagen Online") {

			// Initialize command for scale (<SS1>)
			InitializeCommand = new byte[] { 0x3C, 0x53, 0x53, 0x31, 0x3E };

			// Read stable weight (<RN1>)
			StableWeightCommand = new byte[] { 0x3C, 0x52, 0x4E, 0x31, 0x3E };

			// Read immediate weight (<RM1>)
			ImmediateWeightCommand = new byte[] { 0x3C, 0x52, 0x4d, 0x31, 0x3E };

			// Read gross, tare, and net weights (<RM1>)
			GetTareWeightCommand = new byte[] { 0x3C, 0x52, 0x4d, 0x31, 0x3E };

			// Tare command (<TA1>)
			TareCommand = new byte[] { 0x3C, 0x54, 0x41, 0x31, 0x3E };

			// Tare clear command (<TC1>)
			ClearTareWeightCommand = new byte[] { 0x3C, 0x54, 0x43, 0x31, 0x3E };

			// The checksum tool is set up once here; IsChecksumCorrect compares its result with
			// the 8-digit field at the end of each full weight reply.
			_crcTool = new CRCTool();
			_crcTool.Init(CRCTool.CRCCode.CRC16_Modus);
		}

		#endregion Constructors

		#region Parse Weight & Tare Methods

		/// <summary>
		/// The stable weight response data only contains key data
		/// It is important to check data to confirm valid weight print
		/// Parse the stable weight from the specified data.
		/// </summary>
		/// <param name="data">
		/// The data.
		/// </param>
		/// <param name="foundIndex">
		/// Index of the start of the found weight
		/// </param>
		/// <param name="foundLength">
		/// Length of the data remaining to be parsed
		/// This includes the length of the found weight data
		/// </param>
		/// <param name="netWeight">Net weight</param>
		/// <param name="grossWeight">Gross weight</param>
		/// <param name="tareWeight">Tare weight</param>
		/// <returns>
		/// Parsed stable weight.
		/// </returns>
		protected override Weight ParseStableWeight(string data, 
													ref int foundIndex, 
													ref int foundLength, 
													out Weight netWeight, 
													out Weight grossWeight, 
													out Weight tareWeight) {
			// Stable, immediate and tare reads share one parser because every weight reply carries
			// gross, tare and net together.
			return ParseAllWeight(data, 
								ref foundIndex, 
								ref foundLength, 
								out netWeight, 
								out grossWeight, 
								out tareWeight);
		}


		/// <summary>
		/// The immediate weight response data only contains key data
		/// It is important to check data to confirm valid weight print
		/// Parse the immediate weight from the specified data.
		/// </summary>
		/// <param name="data">
		/// The data.
		/// </param>
		/// <param name="foundIndex">
		/// Index of the start of the found weight
		/// </param>
		/// <param name="foundLength">
		/// Length of the data remaining to be parsed
		/// This includes the length of the found weight data
		/// </param>
		/// <param name="netWeight">Net weight</param>
		/// <param name="grossWeight">Gross weight</param>
		/// <param name="tareWeight">Tare weight</param>
		/// <returns>
		/// Parsed immediate weight.
		/// </returns>
		protected override Weight ParseImmediateWeight(string data, 
													ref int foundIndex, 
													ref int foundLength, 
													out Weight netWeight, 
													out Weight grossWeight, 
													out Weight tareWeight) {
			return ParseAllWeight(data, 
								ref foundIndex, 
								ref foundLength, 
								out netWeight, 
								out grossWeight, 
								out tareWeight);
		}


		/// <summary>
		/// Parse the tare weight from the specified data.
		/// Tare weight and also (!?) net, gross, and all others are on the same data stream
		/// (<RM1> command)
		/// Use <ParseAllWeight />
		/// </summary>
		/// <param name="data">
		/// The data.
		/// </param>
		/// <param name="foundIndex">
		/// Index of the start of the found weight
		/// </param>
		/// <param name="foundLength">
		/// Length of the data remaining to be parsed
		/// This includes the length of the found weight data
		/// </param>
		/// <param name="netWeight">Net weight</param>
		/// <param name="grossWeight">Gross weight</param>
		/// <param name="tareWeight">Tare weight</param>
		/// <returns>
		/// Parsed tare weight.
		/// </returns>
		protected override Weight ParseTareWeight(string data, 
													ref int foundIndex, 
													ref int foundLength, 
													out Weight netWeight, 
													out Weight grossWeight, 
													out Weight tareWeight) {
			return ParseAllWeight(data, 
								ref foundIndex, 
								ref foundLength, 
								out netWeight, 
								out grossWeight, 
								out tareWeight);
		}


		/// <summary>
		/// Handle parsing of the tare acknowledgment
		/// Response of <TA0> / <TA1> means the acknowledge
		/// </summary>
		/// <param name="data">
		/// The data.
		/// </param>
		/// <param name="foundIndex">
		/// Index of the start of the found acknowledgment
		/// </param>
		/// <param name="foundLength">
		/// Length of the data remaining to be parsed
		/// This includes the length of the found acknowledgment data
		/// </param>
		/// <returns>
		/// Tare acknowledgment weight: true = successful; false = failed
		/// null if no acknowledgments could be parsed.
		/// </returns>
		protected override bool? ParseTareAcknowledgment(string data, 
														ref int foundIndex, 
														ref int foundLength) {
			ResponseTypeEnum responseType;
			// foundIndex and foundLength are overwritten here, so values passed in by the caller
			// are ignored.
			GetResponseType(data, out responseType, out foundIndex, out foundLength);
			switch (responseType) {
				case ResponseTypeEnum.Incomplete:
					// With no '>' in the buffer yet, nothing is consumed so more bytes can arrive.
					return null;

				case ResponseTypeEnum.Success:
					// Trailing CR LF is absorbed first, while foundIndex still points at the
					// reply, then everything before it is included so the caller discards it too.
					TriggerDiscardingTrailingCRLF(data, 
												foundIndex, 
												ref foundLength);
					TriggerDiscardingLeadingData(data, 
												ref foundIndex, 
												ref foundLength);
					return true;

				case ResponseTypeEnum.Error:
					TriggerDiscardingTrailingCRLF(data, 
												foundIndex, 
												ref foundLength);
					TriggerDiscardingLeadingData(data, 
												ref foundIndex, 
												ref foundLength);
					return false;

				// For Tare ack, WeightData should never be true, but adding just in case
				case ResponseTypeEnum.WeightData:
				// Unexpected replies are still consumed so they cannot block later
				// acknowledgments.
				default:
					TriggerDiscardingTrailingCRLF(data, 
													foundIndex, 
													ref foundLength);
					TriggerDiscardingLeadingData(data, 
												ref foundIndex, 
												ref foundLength);
					return null;
			}
		}

		#endregion Parse Weight & Tare Methods


		/// <summary>
		/// The primary parse weight routine
		/// Will handle all responses from all commands and return the
		/// response based on the protocol event / callback used
		/// Response for <TA0> / <TA0> tare commands are returned
		/// Responses for <RM1> / <RN1> weigh readouts are returned
		/// Response for <TC0> / <TC1> clear all commands are returned
		/// Response for <SS1> initialize request is *CURRENTLY* ignored
		/// </summary>
		/// <param name="data">Raw data from the scale</param>
		/// <param name="foundIndex">Position of the found weight data in data</param>
		/// <param name="foundLength">Lengh of the found weight data in data</param>
        /// <param name="netWeight">Net weight</param>
        /// <param name="grossWeight">Gross weight</param>
        /// <param name="tareWeight">Tare weight</param>
        /// <returns>Parsed weight</returns>
		private Weight ParseAllWeight(string data, 
										ref int foundIndex, 
										ref int foundLength,
										out Weight netWeight,
										out Weight grossWeight,
										out Weight tareWeight) {
			// Outputs are cleared first so every return path leaves them null unless a weight is
			// parsed.
			netWeight = null;
			grossWeight = null;
			tareWeight = null;

			// Check for valid response
			ResponseTypeEnum responseType;
			GetResponseType(data, out responseType, out foundIndex, out foundLength);
			switch (responseType) {
				case ResponseTypeEnum.Incomplete:
					return null;

				case ResponseTypeEnum.WeightData:
					// A failed parse returns null but still consumes the frame below, since
					// foundLength is already nonzero.
					Weight outWeight = ParseValidatedWeight(data,
															foundIndex,
															foundLength,
															out netWeight,
															out grossWeight,
															out tareWeight);

					// Weight parsed successfully, further weight parsing is not possible
					// Discard data and call event
					if (foundLength != 0) {
						TriggerDiscardingTrailingCRLF(data, 
														foundIndex, 
														ref foundLength);
						TriggerDiscardingLeadingData(data, 
														ref foundIndex, 
														ref foundLength);
					}

					return outWeight;

				// Unknown response
				case ResponseTypeEnum.Success:
				// Acknowledgments, errors and invalid data arriving during a weight read are
				// consumed and yield no weight.
				default:
					TriggerDiscardingTrailingCRLF(data, 
													foundIndex, 
													ref foundLength);
					TriggerDiscardingLeadingData(data, 
													ref foundIndex, 
													ref foundLength);
					return null;
			} // End of switch (responseType)
		} // End of ParseAllWeight()


		#region Tare Specific Functions

		/// <summary>
		/// Gets the indicator if the last read data is displayed in stable mode.
		/// Use only when the outStableness parameter of a read command IsNullOrEmpty.
		/// Otherwise ignore this flag!
		/// </summary>
		/// <value>The flag.</value>
		public override bool IsLastParsedWeightStable() {
			return _isLastParsedWeightStable;
		}

		/// <summary>
		/// The scale can tell the acquired net weight value is stable or not.
		/// Use only when the outNetStableness parameter of a read command IsNullOrEmpty.
		/// Otherwise ignore this flag!
		/// </summary>
		public override bool IsLastParsedNetWeightStable() {
			return _isLastParsedWeightStable;
		}

		/// <summary>
		/// The scale can tell the acquired gross weight value is stable or not.
		/// Use only when the outGrossStableness parameter of a read command IsNullOrEmpty.
		/// Otherwise ignore this flag!
		/// </summary>
		public override bool IsLastParsedGrossWeightStable() {
			return _isLastParsedWeightStable;
		}

		/// <summary>
		/// The scale can tell the acquired tare weight value is stable or not.
		/// Use only when the outTareStableness parameter of a read command IsNullOrEmpty.
		/// Otherwise ignore this flag!
		/// </summary>
		public override bool IsLastParsedTareWeightStable() {
			return _isLastParsedWeightStable;
		}

		/// <summary>
		/// Indicate if scale tare can be used.
		/// - JannerOnline supports scale tare.
		/// Notes:
		/// - Should return false if Communication Command is empty.
		/// </summary>
		/// <returns>Flag to indicate if scale tare can be used.</returns>
		public override bool CanUseScaleTare() {
			return true;
		}
			#endregion Tare Specific Functions

		#region "Protected Methods"

		/// <summary>
		///	Check for valid response from scale based on determined current protocol event context
		/// For TareResponse:
		///		- ResponseTypeEnum.Success on successful tare
		///		- ResponseTypeEnum.Error on failed tare
		///		- ResponseTypeEnum.WeightData tare not cleared
		/// For StableWeightResponse
		///		- ResponseTypeEnum.data stable and valid
		///		- ResponseTypeEnum.Incomplete unstable weight
		/// </summary>
		/// <param name="data"></param>
		/// <param name="responseType"></param>
		private void GetResponseType(string data, 
									out ResponseTypeEnum responseType, 
									out int foundIndex, 
									out int foundLength) {
			foundIndex = 0;
			foundLength = 0;
		
			// Parse backwards from trailing character '>'
			int responseEnd;
			// Scans backwards so the newest complete frame is used when several have accumulated.
			for (responseEnd = data.Length - 1; responseEnd >= 0 && data[responseEnd] != '>'; --responseEnd) {}
			// Handle the case where the data does not contain the trailing '>'
			if (responseEnd < 0) {
				responseType = ResponseTypeEnum.Incomplete;
				return;
			}

			int responseStart;
			// The '<' is searched only before the last '>', so the frame is the last "<...>" in
			// the buffer.
			for (responseStart = responseEnd - 1; responseStart >= 0 && data[responseStart] != '<'; --responseStart) { }
			if (responseStart >= 0) {
				// Short response:
				// - <TA0>	- Tare Response
				// - <TC0>	- Clear Tare Response
				if ((responseEnd - responseStart) == 3) {
					// For error response, MessageType and ErrorCode contain '0'
					// If responseStart < 0, just drop to the incomplete response
					if (ParseErrorCode(data, responseStart + 1, out _lastErrorCode)) {
						// Determine response type
						responseType = (_lastErrorCode == 0) ? ResponseTypeEnum.Success : ResponseTypeEnum.Error;

						// For a 5-character frame such as "<TA0>", start is at '<' and end is 4
						// characters later, giving a length of 5.
						foundIndex = responseStart;
						foundLength = (responseEnd - responseStart) + 1;
						return;
					}
				}
				// Full weight response (<RM0> / RN0>
				else if ((responseEnd - responseStart) == 63) {
					// A full reply is 64 characters from '<' to '>': two code digits, data, and an
					// 8-digit checksum just before '>'.
					if (ParseErrorCode(data, responseStart + 1, out _lastErrorCode)) {
						// SANITY TEST: Confirm weight CRC and set result based on CRC
						if (_lastErrorCode == 0) {
							// CRC is accessable immediately after all 55 other response bytes, 8 bytes long
							if (!IsChecksumCorrect(data, responseStart, responseEnd)) {
								// A checksum failure clears everything up to and including the
								// '>', not only this frame.
								responseType = ResponseTypeEnum.InvalidData;
								foundIndex = 0;
								foundLength = responseEnd + 1;
								_lastErrorCode = 0;
								return;
							}

							// This if valid weight is returned and there is no error code returned
							responseType = ResponseTypeEnum.WeightData;
						}
						else {
							// Weight readout code is invalid (0 could not be parsed)
							responseType = ResponseTypeEnum.Error;
						}

						// A nonzero code in a full reply still consumes just this frame.
						foundIndex = responseStart;
						foundLength = (responseEnd - responseStart) + 1;
						return;
					}
				}
			}

			// Indicate that the response is invalid
			// This case *should* only occur when the protocol has checked several times for a valid
			// response and has gotten to the max buffer size. The data is therefore erradic and
			// guaranteed to never be returned properly. The only thing we can do at that point is
			// to flush the *entire* contents of the buffer.
			responseType = ResponseTypeEnum.InvalidData;
			// Reached for frames of any other length or with non-digit codes; the whole buffer up
			// to the last '>' is flushed.
			foundIndex = 0;
			foundLength = responseEnd + 1;
			_lastErrorCode = 0;
		} // End of GetResponseType()


		/// <summary>
		/// Convert 2 data characters into a integer
		/// If data cannot be converted, no value will be returned and false.
		/// </summary>
		/// <param name="data">Raw data</param>
		/// <param name="errorCodeIndex">Index of the first error code character in data</param>
		/// <param name="errorCode">Converted value if conversion could be performed</param>
		/// <returns>True of conversion was successful, false otherwise</returns>
		private bool ParseErrorCode(string data, int errorCodeIndex, out int errorCode) {
			// Callers must ensure two characters exist after errorCodeIndex; both framed cases
			// guarantee this.
			char code0 = data[errorCodeIndex];
			char code1 = data[errorCodeIndex + 1];

			if (((code0 >= '0') && (code0 <= '9')) &&
				((code1 >= '0') && (code1 <= '9'))) {
				// For example "07" gives 0*10 + 7 = 7.
				errorCode =  ((code0 - '0') * 10) + (code1 - '0');
				return true;
			}

			errorCode = ErrorCodeNotValid;
			return false;
		} // End of ParseErrorCode()

		/// <summary>
		/// Test CRCTool check sum at (startIndex, endIndex) with the last 8 chars
		/// See: Janner Weigh Scale DATESPEC.pdf
		/// NOTE: data.substring should work
		/// </summary>
		/// <param name="data">All data from the scale</param>
		/// <param name="startIndex">Start of sum range back to responseEnd - 8</param>
		/// <param name="endIndex">End of sum range (-8)</param>
		/// <returns>True if all CRC chars match</returns>
		private bool IsChecksumCorrect(string data, int startIndex, int endIndex) {
			// At least 8 characters must lie between the two indexes to hold the checksum.
			if (startIndex > (endIndex - 8)) {
				return false;
			}

			// Extract the 8 CRC chars from the end of the data and convert to byte
			string strCRC = data.Substring(endIndex - 8, 8);
			uint uCRC;
			// The checksum is sent as decimal digits, so it parses as a uint rather than hex.
			if (!uint.TryParse(strCRC, out uCRC)) {
				return false;
			}

			// Calculate the CRC of the response data
			// Take the string range from (startIndex, endIndex - 8).
			// The endIndex-8 is to exclude the CRC hash characters at the end
			// This was confirmed by perfoming dif tests
			string rangeCRC = data.Substring(startIndex + 1, endIndex - startIndex - 9);
			System.Text.Encoding ascii = System.Text.Encoding.ASCII;
			byte[] asciiBytes = ascii.GetBytes(rangeCRC);
			// Only ASCII bytes are hashed, so non-ASCII characters become '?' before the checksum
			// is taken.
			ulong testCRC = _crcTool.crctable(asciiBytes);

			if (testCRC != uCRC) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Discard CRLF if next character is CR or CRLF
		/// </summary>
		/// <param name="data"></param>
		/// <param name="foundIndex"></param>
		/// <param name="foundLength"></param>
		private void TriggerDiscardingTrailingCRLF(string data, 
													int foundIndex, 
													ref int foundLength) {
			// CR is absorbed only if it comes first, and LF only after it, so a lone LF is
			// absorbed but LF CR keeps the CR.
			if (  ( data.Length > (foundIndex + foundLength) ) && 
				( data[foundIndex + foundLength] == CR )  )  {
				foundLength++;
			}
			if (  ( data.Length > (foundIndex + foundLength) ) && 
				( data[foundIndex + foundLength] == LF )  )  {
				foundLength++;
			}
		} // End of TriggerDiscardingTrailingCRLF()


		/// <summary>
		/// Discard all old data
		/// </summary>
		/// <param name="data"></param>
		/// <param name="foundIndex"></param>
		/// <param name="foundLength"></param>
		/// <remarks>
		/// Intentional code duplication
		/// </remarks>
		private void TriggerDiscardingLeadingData(string data, 
													ref int foundIndex, 
													ref int foundLength) {
			// Extending the length back to index 0 makes the caller drop any older bytes in front
			// of the found frame.
			foundLength = foundLength + foundIndex;
			foundIndex = 0;
		} // End of TriggerDiscardingLeadingData()

		/// <summary>
		/// Returns the parsed stable/immediate weight if 
		/// - Weight has no error (no error code or code equals 0)
		/// - Bit 22 = 1 --> Weight valid
		/// On invalid, will return null
		/// Units only include kilograms, grams, tons, and pounds
		/// Bit 3 = 0 --> Weight is stable (return stable indicator)
		/// Bit 3 = 1 --> Weight is unstable
		/// </summary>
		/// <param name="data"></param>
		/// <param name="foundIndex"></param>
		/// <param name="foundLength"></param>
		/// <returns></returns>
		/// <remarks>
		/// Intentional code duplication
		/// </remarks>
		private Weight ParseValidatedWeight(string data, 
											int foundIndex, 
											int foundLength,
											out Weight netWeight,
											out Weight grossWeight,
											out Weight tareWeight) {
			netWeight = null;
			grossWeight = null;
			tareWeight = null;

			// Verify error code is 0
			int errorCode;
			if (ParseErrorCode(data, foundIndex + 1, out errorCode) && (errorCode == 0)) {

				// Data SHOULD not be flagged invalid (bit 22) since the error code as zero,
				// but adding the test just incase
				if (data[foundIndex + 22] == '1') {
					_isLastParsedWeightStable = data[foundIndex + 3] == '0';

					// Get the units and use it to parse the weights properly
					string unitPattern = data.Substring(foundIndex + 47, 2);
					// An empty trim set trims white space, so "g " becomes "g" before the switch.
					unitPattern = unitPattern.TrimEnd(new char[] { });

					Weight.WeightUnits inUnits;
					switch (unitPattern) {
						case "kg":
							inUnits = Weight.WeightUnits.Kilograms;
							break;

						case "g":
							inUnits = Weight.WeightUnits.Grams;
							break;

						case "t":
							inUnits = Weight.WeightUnits.Tons;
							break;

						case "lb":
							inUnits = Weight.WeightUnits.Pounds;
							break;

						default:
							// An unknown unit yields null while all three outputs stay null.
							return null;

					} // End of switch (unitPattern)

					// If any field fails to parse, all three are cleared, so partial results are
					// never returned.
					try {
						grossWeight = ParseSingleWeight(data, foundIndex + 23, inUnits);
						tareWeight = ParseSingleWeight(data, foundIndex + 31, inUnits);
						netWeight = ParseSingleWeight(data, foundIndex + 39, inUnits);
					}
					catch(Exception) {
						netWeight = null;
						grossWeight = null;
						tareWeight = null;
					}

					// Net is the main result; gross and tare are passed out through the out
					// parameters.
					return netWeight;
				}
			}
			netWeight = null;
			grossWeight = null;
			tareWeight = null;

			return null;
		}


		private Weight ParseSingleWeight(string data,  
											int inIndex, 
											Weight.WeightUnits inUnits) {
			string weightString = data.Substring(inIndex, 8);
			// Weight2002 includes some Euro european numerics that is not paraseable.
			weightString = weightString.Replace(",", ".");
			// Throws on unparseable text; ParseValidatedWeight catches it.
			double weight = double.Parse(weightString,
										System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
										System.Globalization.CultureInfo.InvariantCulture);

			return new Weight(weight, inUnits);
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		///	Deep copy object
		/// </summary>
		/// <returns>
		/// A clone of the <see cref="JannerOnline"/> object
		/// </returns>
		public override object Clone() {
			// The typed null local selects JannerOnline as the clone type.
			JannerOnline clonedObject = null;
			return GenericClone(ref clonedObject);
		} // End of Clone()

		#endregion

	} // End of class JannerOnline
}
