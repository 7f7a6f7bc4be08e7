namespace Orbiter.Multiplayer {
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Orbiter.Multiplayer.Server")]
    public partial class OMPClientConfigurationTiming {
        
        private int transmitterField;
        
        private int clockField;
        
        private int garbageCollectorField;
        
        private int sNTPField;
        
        private int resyncField;
        
        public OMPClientConfigurationTiming() {
            this.clockField = 2000;
            this.garbageCollectorField = 30;
            this.sNTPField = 250;
            this.resyncField = 2000;
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Transmitter {
            get {
                return this.transmitterField;
            }
            set {
                this.transmitterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(2000)]
        public int Clock {
            get {
                return this.clockField;
            }
            set {
                this.clockField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(30)]
        public int GarbageCollector {
            get {
                return this.garbageCollectorField;
            }
            set {
                this.garbageCollectorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(250)]
        public int SNTP {
            get {
                return this.sNTPField;
            }
            set {
                this.sNTPField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(2000)]
        public int Resync {
            get {
                return this.resyncField;
            }
            set {
                this.resyncField = value;
            }
        }
    }
}
