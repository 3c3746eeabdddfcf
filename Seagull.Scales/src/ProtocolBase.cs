using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Seagull.Scales
{
	/// <summary>
	/// Serializable protocol description: command bytes, reply patterns and units, with parsing
	/// left to derived classes.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	[DesignerCategory("code")]
	public class ProtocolBase : IScale, ICloneable
	{
		//
		//	This is a base from which other complete protocols can be
		//	derived. Derived classes parse particular commands for their
		//	associated protocol and generate related DataParsed events
		//	in response.
		//
		public static NumberFormatInfo USNumberFormatInfo = new CultureInfo("en-US", false).NumberFormat;

		private string _name = string.Empty;
		private Weight.WeightUnits m_currentUnit = Weight.WeightUnits.FromScale;
		private Weight.WeightUnits m_defaultUnit = Weight.WeightUnits.FromScale;

		public ProtocolBase(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// Runtime-only flag; not written to XML.
		/// </summary>
		[XmlIgnore]
		public bool BuiltIn { get; set; }

		[XmlElement("Name")]
		public string Name
		{
			get { return _name; }
			// Null is stored as an empty string, so ToString and serialization never see a null
			// name.
			set { _name = value ?? string.Empty; }
		}

		/// <summary>
		/// Each command byte is written as its own Byte element; a null array means the command is
		/// not supported.
		/// </summary>
		[XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Byte", typeof(byte), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		public byte[] StableWeightCommand { get; set; }

		[XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Byte", typeof(byte), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		public byte[] ImmediateWeightCommand { get; set; }

		[XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Byte", typeof(byte), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		public byte[] ZeroCommand { get; set; }

		[XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Byte", typeof(byte), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		public byte[] TareCommand { get; set; }

		[XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Byte", typeof(byte), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		public byte[] ClearTareWeightCommand { get; set; }

		[XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Byte", typeof(byte), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		public byte[] GetTareWeightCommand { get; set; }

		[XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		[XmlArrayItem("Byte", typeof(byte), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
		public byte[] InitializeCommand { get; set; }

		[XmlElement("StableWeightResponsePattern")]
		public virtual string StableWeightResponsePattern { get; set; }

		[XmlElement("ImmediateWeightResponsePattern")]
		public virtual string ImmediateWeightResponsePattern { get; set; }

		[XmlElement("TareResponsePattern")]
		public virtual string TareResponsePattern { get; set; }

		[XmlElement("GetTareWeightResponsePattern")]
		public virtual string GetTareWeightResponsePattern { get; set; }

		[XmlElement("ClearTareWeightResponsePattern")]
		public virtual string ClearTareWeightResponsePattern { get; set; }

		[XmlElement("DefaultWeightUnit")]
		public virtual Weight.WeightUnits DefaultUnit
		{
			get { return m_defaultUnit; }
			set { m_defaultUnit = value; }
		}
		#region IScale Members

		#region Data Members
		//
		//	Indicates whether a particular command is implemented 
		//	by this protocol.
		//
		[XmlIgnore]
		public bool HasStableWeightCommand
		{
			get { return StableWeightCommand != null; }
		}

		[XmlIgnore]
		public bool HasImmediateWeightCommand
		{
			get { return ImmediateWeightCommand != null; }
		}

		[XmlIgnore]
		public bool HasStableWeightResponsePattern
		{
			get { return StableWeightResponsePattern != null; }
		}

		[XmlIgnore]
		public bool HasImmediateWeightResponsePattern
		{
			get { return ImmediateWeightResponsePattern != null; }
		}

		[XmlIgnore]
		public bool HasTareCommand
		{
			get { return TareCommand != null; }
		}

		[XmlIgnore]
		public bool HasClearTareWeightCommand
		{
			get { return ClearTareWeightCommand != null; }
		}

		[XmlIgnore]
		public bool HasGetTareWeightCommand
		{
			get { return GetTareWeightCommand != null; }
		}

		[XmlIgnore]
		public bool HasInitializeCommand
		{
			get { return InitializeCommand != null; }
		}

		/// <summary>
		/// Runtime state, not saved to XML, unlike DefaultUnit.
		/// </summary>
		[XmlIgnore]
		public Weight.WeightUnits CurrentUnit
		{
			get
			{
				return this.m_currentUnit;
			}
			set
			{
				this.m_currentUnit = value;
			}
		}
		#endregion

		#region Events
		private EventHandler<DataParsedEventArgs> m_dataParsedEvent;

		public event EventHandler<DataParsedEventArgs> DataParsed
		{
			// Synchronized locks on this instance for add and remove.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_dataParsedEvent += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_dataParsedEvent -= value;
			}
		}
		#endregion Events

		#region Event support
		protected bool IsDataParsedEventNull()
		{
			return m_dataParsedEvent == null;
		}

		/// <summary>
		/// Raised on the caller's thread; an exception in a handler reaches the caller.
		/// </summary>
		protected void InvokeDataParsed(DataParsedEventArgs args)
		{
			if (m_dataParsedEvent != null)
			{
				m_dataParsedEvent(this, args);
			}
		}
		#endregion Event support

		#region Data parsing
		/// <summary>
		/// Parses the immediate value of the weight.
		/// </summary>
		/// <param name="inBoundData">The in bound data.</param>
		/// <param name="inBoundByteCount">The in bound byte count.</param>
		/// <param name="netWeight">Subordinate net weight if present
		/// else <code>null</code>.</param>
		/// <param name="grossWeight">Subordinate gross weight if present
		/// else <code>null</code>.</param>
		/// <param name="tareWeight">Subordinate tare weight if present
		/// else <code>null</code>.</param>
		/// <returns>Summary of protocol's response weight if successful, else <code>null</code>.</returns>
		public virtual Weight ParseImmediateWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			// Derived protocols must override the parse and validate members; the base versions
			// throw.
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Parses the stable value of the weight.
		/// </summary>
		/// <param name="inBoundData">The in bound data.</param>
		/// <param name="inBoundByteCount">The in bound byte count.</param>
		/// <param name="netWeight">Subordinate net weight if present
		/// else <code>null</code>.</param>
		/// <param name="grossWeight">Subordinate gross weight if present
		/// else <code>null</code>.</param>
		/// <param name="tareWeight">Subordinate tare weight if present
		/// else <code>null</code>.</param>
		/// <returns>Summary of protocol's response weight if successful, else <code>null</code>.</returns>
		public virtual Weight ParseStableWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Parses the tare value of the weight.
		/// </summary>
		/// <param name="inBoundData">The in bound data.</param>
		/// <param name="inBoundByteCount">The in bound byte count.</param>
		/// <param name="netWeight">Subordinate net weight if present
		/// else <code>null</code>.</param>
		/// <param name="grossWeight">Subordinate gross weight if present
		/// else <code>null</code>.</param>
		/// <param name="tareWeight">Subordinate tare weight if present
		/// else <code>null</code>.</param>
		/// <returns>Weight read from acknowledgment if successful else <code>null</code>.</returns>
		public virtual Weight ParseTareWeight(byte[] inBoundData, int inBoundByteCount, out Weight netWeight, out Weight grossWeight, out Weight tareWeight)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Parses the tare acknowledgment.
		/// </summary>
		/// <param name="inBoundData">The in bound data.</param>
		/// <param name="inBoundByteCount">The in bound byte count.</param>
		/// <returns>
		/// <code>True</code> if successful.
		/// <code>False</code> if failed.
		/// <code>Null</code> if need more data.
		/// </returns>
		public virtual bool? ParseTareAcknowledgment(byte[] inBoundData, int inBoundByteCount)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion Data parsing

		#region Frame stability
		/// <summary>
		/// Indicates stability of the frame input to last data parsing
		/// method called.
		/// </summary>
		/// <returns><code>True</code> if the last parsed weight was stable,
		/// otherwise <code>false</code>.</returns>
		public virtual bool IsLastParsedWeightStable()
		{
			// The base never reports a stable reading.
			return false;
		}

		/// <summary>
		/// Indicates stability of the frame input to last data parsing
		/// method called.
		/// </summary>
		/// <returns><code>True</code> if the last parsed net weight was stable,
		/// otherwise <code>false</code>.</returns>
		public virtual bool IsLastParsedNetWeightStable()
		{
			return false;
		}

		/// <summary>
		/// Indicates stability of the frame input to last data parsing
		/// method called.
		/// </summary>
		/// <returns><code>True</code> if the last parsed gross weight was stable,
		/// otherwise <code>false</code>.</returns>
		public virtual bool IsLastParsedGrossWeightStable()
		{
			return false;
		}

		/// <summary>
		/// Indicates stability of the frame input to last data parsing
		/// method called.
		/// </summary>
		/// <returns><code>True</code> if the last parsed tare weight was stable,
		/// otherwise <code>false</code>.</returns>
		public virtual bool IsLastParsedTareWeightStable()
		{
			return false;
		}
		#endregion

		public virtual void ClearDataBuffer()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual bool ValidateTareResponse()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual bool ValidateZeroResponse()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public virtual bool CanUseScaleTare()
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion IScale Members

		#region Other
		public override string ToString()
		{
			return Name;
		}
		#endregion Other

		#region ICloneable Members

		/// <summary>
		/// Deep copy: command arrays are cloned so edits to the copy do not reach the original; the
		/// pattern strings are immutable and can be shared.
		/// </summary>
		public virtual object Clone()
		{
			ProtocolBase protocol = null;
			return Clone(ref protocol);
		}

		/// <summary>
		/// Fills dst, creating a ProtocolBase if null; derived classes pass their own instance so
		/// their type survives the copy.
		/// </summary>
		protected object Clone(ref ProtocolBase dst)
		{
			if (dst == null)
			{
				dst = new ProtocolBase(this.Name);
			}
			// A null command in the source leaves dst's existing value untouched rather than
			// clearing it.
			if (this.StableWeightCommand != null)
			{
				dst.StableWeightCommand = this.StableWeightCommand.Clone() as byte[];
			}
			if (this.ImmediateWeightCommand != null)
			{
				dst.ImmediateWeightCommand = this.ImmediateWeightCommand.Clone() as byte[];
			}
			if (this.ZeroCommand != null)
			{
				dst.ZeroCommand = this.ZeroCommand.Clone() as byte[];
			}
			if (this.TareCommand != null)
			{
				dst.TareCommand = this.TareCommand.Clone() as byte[];
			}
			if (this.ClearTareWeightCommand != null)
			{
				dst.ClearTareWeightCommand = this.ClearTareWeightCommand.Clone() as byte[];
			}
			if (this.GetTareWeightCommand != null)
			{
				dst.GetTareWeightCommand = this.GetTareWeightCommand.Clone() as byte[];
			}
			if (this.InitializeCommand != null)
			{
				dst.InitializeCommand = this.InitializeCommand.Clone() as byte[];
			}
			dst.StableWeightResponsePattern = this.StableWeightResponsePattern;
			dst.ImmediateWeightResponsePattern = this.ImmediateWeightResponsePattern;
			dst.TareResponsePattern = this.TareResponsePattern;
			dst.GetTareWeightResponsePattern = this.GetTareWeightResponsePattern;
			dst.ClearTareWeightResponsePattern = this.ClearTareWeightResponsePattern;
			dst.CurrentUnit = this.CurrentUnit;
			dst.BuiltIn = this.BuiltIn;
			dst.DefaultUnit = this.DefaultUnit;
			dst.Name = this.Name;
			return dst;
		}

		/// <summary>
		/// Lets a derived type with a parameterless constructor reuse the base copy without writing
		/// its own null check.
		/// </summary>
		protected object GenericClone<T>(ref T dst)
			where T: ProtocolBase, new()
		{
			if (dst == null)
			{
				dst = new T();
			}
			ProtocolBase pb = dst;
			this.Clone(ref pb);
			return dst;
		}

		#endregion

		#region Testing
		[Conditional("DEBUG")]
		protected void TestData(string textData, Weight expectedWeight)
		{
		}

		[Conditional("DEBUG")]
		protected void TestDataImmediate(string textData, Weight expectedWeight)
		{
		}

		[Conditional("DEBUG")]
		protected void TestDataStable(string textData, Weight expectedWeight)
		{
		}

		/// <summary>
		/// Runs only in DEBUG builds; any mismatch or parse exception is caught and discarded, so
		/// it has no visible effect.
		/// </summary>
		[Conditional("DEBUG")]
		protected void TestData(string textData, Weight expectedWeight, bool isStableWeightCommand)
		{
			try
			{
				// Feeds the text through the same byte entry points as live data, so it also
				// appends to any buffered data.
				var data = System.Text.Encoding.ASCII.GetBytes(textData);

				Weight weight = null;
				Weight net;
				Weight gross;
				Weight tare;
				if (isStableWeightCommand)
				{
					weight = ParseStableWeight(data, data.Length, out net, out gross, out tare);
				}
				else
				{
					weight = ParseImmediateWeight(data, data.Length, out net, out gross, out tare);
				}

				if (expectedWeight != null)
				{
					if (weight.Value != expectedWeight.Value)
					{
						throw new Exception(string.Format(
							"Incorrect weight value: {0} instead of {1}."
						  , weight.Value, expectedWeight.Value));
					}
					if (weight.Units != expectedWeight.Units)
					{
						throw new Exception(string.Format(
							"Incorrect weight units: {0} instead of {1}."
						  , weight.Units.ToString(), expectedWeight.Units.ToString()));
					}
				}
				else if (weight != null)
				{
					throw new Exception(string.Format(
						"Unexpected weight from data: {0}.", textData));
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}
}
