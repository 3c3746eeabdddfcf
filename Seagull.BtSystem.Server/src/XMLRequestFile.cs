using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Seagull.BtSystem.Server
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlRootAttribute("RequestCommandDataServices", ElementName="BtSystem", Namespace="", IsNullable=true)]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	public class XmlRequestCommandDataServices
	{
		public static XmlRequestCommandDataServices Deserialize(string xml)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(XmlRequestCommandDataServices));
			using (TextReader tr = new StringReader(xml))
				return (XmlRequestCommandDataServices) serializer.Deserialize(tr);
		}

		private System.Guid requestGuidField;

		private string userField;

		private BtSystemReprintInfo reprintInfoField;

		private int numberSerializedLabelsField;

		private bool numberSerializedLabelsFieldSpecified;

		private int numberIdenticalCopiesField;

		private bool numberIdenticalCopiesFieldSpecified;

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public System.Guid RequestGuid {
			get {
				return this.requestGuidField;
			}
			set {
				this.requestGuidField = value;
			}
		}
        
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string User {
			get {
				return this.userField;
			}
			set {
				this.userField = value;
			}
		}
        
		[System.Xml.Serialization.XmlElementAttribute("ReprintInfo", typeof(BtSystemReprintInfo))]
		public BtSystemReprintInfo ReprintInfo {
			get {
				return this.reprintInfoField;
			}
			set {
				this.reprintInfoField = value;
			}
		}
        
		public int NumberSerializedLabels {
			get {
				return this.numberSerializedLabelsField;
			}
			set {
				this.numberSerializedLabelsField = value;
			}
		}
        
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool NumberSerializedLabelsSpecified {
			get {
				return this.numberSerializedLabelsFieldSpecified;
			}
			set {
				this.numberSerializedLabelsFieldSpecified = value;
			}
		}
        
		public int NumberIdenticalCopies {
			get {
				return this.numberIdenticalCopiesField;
			}
			set {
				this.numberIdenticalCopiesField = value;
			}
		}
        
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool NumberIdenticalCopiesSpecified {
			get {
				return this.numberIdenticalCopiesFieldSpecified;
			}
			set {
				this.numberIdenticalCopiesFieldSpecified = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
	[System.Xml.Serialization.XmlRootAttribute("BtSystemReprintInfo", ElementName="ReprintInfo", Namespace="", IsNullable=true)]
	public class BtSystemReprintInfo
	{
		private int printJobIdField;

		private int formatIdField;

		private bool databaseFormatUsedField;

		[System.Xml.Serialization.XmlElementAttribute()]
		public int PrintJobID {
			get {
				return this.printJobIdField;
			}
			set {
				this.printJobIdField = value;
			}
		}
        
		[System.Xml.Serialization.XmlElementAttribute()]
		public int FormatID {
			get {
				return this.formatIdField;
			}
			set {
				this.formatIdField = value;
			}
		}
        
		[System.Xml.Serialization.XmlElementAttribute()]
		public bool DatabaseFormatUsed {
			get {
				return this.databaseFormatUsedField;
			}
			set {
				this.databaseFormatUsedField = value;
			}
		}
	}
}
