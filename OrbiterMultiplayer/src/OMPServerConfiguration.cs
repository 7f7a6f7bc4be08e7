namespace Orbiter.Multiplayer
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://Orbiter.Multiplayer.Server", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class OMPServerConfiguration
    {
        private OMPServerConfigurationNetwork networkField;

        private OMPServerConfigurationPassword passwordField;

        private OMPServerConfigurationHTML hTMLField;

        private OMPServerConfigurationMessages messagesField;

        private OMPClientConfigurationNTP nTPField;

        private string nameField;

        public OMPServerConfigurationNetwork Network
        {
            get
            {
                return this.networkField;
            }
            set
            {
                this.networkField = value;
            }
        }

        public OMPServerConfigurationPassword Password
        {
            get
            {
                return this.passwordField;
            }
            set
            {
                this.passwordField = value;
            }
        }

        public OMPServerConfigurationHTML HTML
        {
            get
            {
                return this.hTMLField;
            }
            set
            {
                this.hTMLField = value;
            }
        }

        public OMPServerConfigurationMessages Messages
        {
            get
            {
                return this.messagesField;
            }
            set
            {
                this.messagesField = value;
            }
        }

        public OMPClientConfigurationNTP NTP
        {
            get
            {
                return this.nTPField;
            }
            set
            {
                this.nTPField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class OMPServerConfigurationNetwork
    {
        private string iPField;

        private int tCPField;

        private int uDPField;

        private int countField;

        private int webField;

        private bool webFieldSpecified;

        public OMPServerConfigurationNetwork()
        {
            this.tCPField = 1500;
            this.uDPField = 2500;
            this.countField = 1;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IP
        {
            get
            {
                return this.iPField;
            }
            set
            {
                this.iPField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(1500)]
        public int TCP
        {
            get
            {
                return this.tCPField;
            }
            set
            {
                this.tCPField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(2500)]
        public int UDP
        {
            get
            {
                return this.uDPField;
            }
            set
            {
                this.uDPField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Count
        {
            get
            {
                return this.countField;
            }
            set
            {
                this.countField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Web
        {
            get
            {
                return this.webField;
            }
            set
            {
                this.webField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WebSpecified
        {
            get
            {
                return this.webFieldSpecified;
            }
            set
            {
                this.webFieldSpecified = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class OMPServerConfigurationPassword
    {
        private string adminField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Admin
        {
            get
            {
                return this.adminField;
            }
            set
            {
                this.adminField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class OMPServerConfigurationHTML
    {
        private string bodyStyleField;

        private string tableStyleField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BodyStyle
        {
            get
            {
                return this.bodyStyleField;
            }
            set
            {
                this.bodyStyleField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TableStyle
        {
            get
            {
                return this.tableStyleField;
            }
            set
            {
                this.tableStyleField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class OMPServerConfigurationMessages
    {
        private OMPServerConfigurationMessagesWelcome welcomeField;

        public OMPServerConfigurationMessagesWelcome Welcome
        {
            get
            {
                return this.welcomeField;
            }
            set
            {
                this.welcomeField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class OMPServerConfigurationMessagesWelcome
    {
        private string[] lineField;

        [System.Xml.Serialization.XmlElementAttribute("Line")]
        public string[] Line
        {
            get
            {
                return this.lineField;
            }
            set
            {
                this.lineField = value;
            }
        }
    }
}
