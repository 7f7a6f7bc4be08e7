using System;

namespace Orbiter.Multiplayer {
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
	public class OMPClientConfigurationNTP {

		private OMPClientConfigurationNTPServer[] itemsField;

		private int samplesField;

		private int historyField;

		private double offsetField;

		private int skewField;

		public OMPClientConfigurationNTP ( ) {
			this.samplesField = 30;
			this.historyField = 60;
			this.offsetField = 0;
			this.skewField = 0;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Server")]
		public OMPClientConfigurationNTPServer[] Items {
			get {
				return this.itemsField;
			}
			set {
				this.itemsField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(30)]
		public int Samples {
			get {
				return this.samplesField;
			}
			set {
				this.samplesField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(60)]
		public int History {
			get {
				return this.historyField;
			}
			set {
				this.historyField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(0)]
		public double Offset {
			get {
				return this.offsetField;
			}
			set {
				this.offsetField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(0)]
		public int Skew {
			get {
				return this.skewField;
			}
			set {
				this.skewField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
	public class OMPClientConfigurationNTPServer {

		private string addressField;

		private int missesField;

		private int delayField;

		private int alarmField;

		public OMPClientConfigurationNTPServer ( ) {
			this.missesField = 3;
			this.delayField = 3;
			this.alarmField = 3;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Address {
			get {
				return this.addressField;
			}
			set {
				this.addressField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(3)]
		public int Misses {
			get {
				return this.missesField;
			}
			set {
				this.missesField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(3)]
		public int Delay {
			get {
				return this.delayField;
			}
			set {
				this.delayField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(3)]
		public int Alarm {
			get {
				return this.alarmField;
			}
			set {
				this.alarmField = value;
			}
		}
	}
}
