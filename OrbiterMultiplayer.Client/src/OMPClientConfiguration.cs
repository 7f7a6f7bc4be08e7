using System;

namespace Orbiter.Multiplayer {
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://Orbiter.Multiplayer.Server", IsNullable = false)]
	public class OMPClientConfiguration {

		private OMPClientConfigurationNetwork networkField;

		private OMPClientConfigurationNTP nTPField;

		private string sTUNField;

		private string sTUN2Field;

		private string passwordField;

		private OMPClientConfigurationTiming timingField;

		private string nameField;

		private string scenarioField;

		private bool containerField;

		private bool quickLaunchField;

		private bool quickLeaveField;

		public OMPClientConfiguration ( ) {
			this.sTUNField = "stun.sipgate.net:3478";
			this.sTUN2Field = "stun.stunprotocol.org:3478";
			this.scenarioField = "Multiplayer Session";
			this.containerField = false;
			this.quickLaunchField = false;
			this.quickLeaveField = true;
		}

		/// <remarks/>
		public OMPClientConfigurationNetwork Network {
			get {
				return this.networkField;
			}
			set {
				this.networkField = value;
			}
		}

		/// <remarks/>
		public OMPClientConfigurationNTP NTP {
			get {
				return this.nTPField;
			}
			set {
				this.nTPField = value;
			}
		}

		/// <remarks/>
		[System.ComponentModel.DefaultValueAttribute("stun.sipgate.net:3478")]
		public string STUN {
			get {
				return this.sTUNField;
			}
			set {
				this.sTUNField = value;
			}
		}

		/// <remarks/>
		[System.ComponentModel.DefaultValueAttribute("stun.stunprotocol.org:3478")]
		public string STUN2 {
			get {
				return this.sTUN2Field;
			}
			set {
				this.sTUN2Field = value;
			}
		}

		/// <remarks/>
		public string Password {
			get {
				return this.passwordField;
			}
			set {
				this.passwordField = value;
			}
		}

		/// <remarks/>
		public OMPClientConfigurationTiming Timing {
			get {
				return this.timingField;
			}
			set {
				this.timingField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute("Multiplayer Session")]
		public string Scenario {
			get {
				return this.scenarioField;
			}
			set {
				this.scenarioField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool Container {
			get {
				return this.containerField;
			}
			set {
				this.containerField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool QuickLaunch {
			get {
				return this.quickLaunchField;
			}
			set {
				this.quickLaunchField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(true)]
		public bool QuickLeave {
			get {
				return this.quickLeaveField;
			}
			set {
				this.quickLeaveField = value;
			}
		}
	}

	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
	public class OMPClientConfigurationNetwork {

		private string ipField;

		private int tCPField;

		private int uDPField;

		private OMPClientConfigurationNetworkConfiguration configurationField;

		public OMPClientConfigurationNetwork ( ) {
			this.tCPField = 1500;
			this.uDPField = 2500;
			this.configurationField = OMPClientConfigurationNetworkConfiguration.Standard;
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string IP {
			get {
				return this.ipField;
			}
			set {
				this.ipField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(1500)]
		public int TCP {
			get {
				return this.tCPField;
			}
			set {
				this.tCPField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(2500)]
		public int UDP {
			get {
				return this.uDPField;
			}
			set {
				this.uDPField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(OMPClientConfigurationNetworkConfiguration.Standard)]
		public OMPClientConfigurationNetworkConfiguration Configuration {
			get {
				return this.configurationField;
			}
			set {
				this.configurationField = value;
			}
		}
	}
}
