using System.Xml.Serialization;

namespace Orbiter
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://Orbiter.Multiplayer.Server", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class ServerConsoleConfiguration
    {
        private ServerConsoleConfigurationServerConfigurationEditor serverConfigurationEditorField;

        private ServerConsoleConfigurationLoggerConfigurationEditor loggerConfigurationEditorField;

        private ServerConsoleConfigurationTelnetClient telnetClientField;

        private string oMPServerConfigurationField;

        private string oMPLoggerConfigurationField;
        
        public ServerConsoleConfiguration()
        {
            this.oMPServerConfigurationField = "server.xml";
            this.oMPLoggerConfigurationField = "server.log4net";
        }
        
        public ServerConsoleConfigurationServerConfigurationEditor ServerConfigurationEditor
        {
            get
            {
                return this.serverConfigurationEditorField;
            }
            set
            {
                this.serverConfigurationEditorField = value;
            }
        }
        
        public ServerConsoleConfigurationLoggerConfigurationEditor LoggerConfigurationEditor
        {
            get
            {
                return this.loggerConfigurationEditorField;
            }
            set
            {
                this.loggerConfigurationEditorField = value;
            }
        }
        
        public ServerConsoleConfigurationTelnetClient TelnetClient
        {
            get
            {
                return this.telnetClientField;
            }
            set
            {
                this.telnetClientField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("server.xml")]
        public string OMPServerConfiguration
        {
            get
            {
                return this.oMPServerConfigurationField;
            }
            set
            {
                this.oMPServerConfigurationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("server.log4net")]
        public string OMPLoggerConfiguration
        {
            get
            {
                return this.oMPLoggerConfigurationField;
            }
            set
            {
                this.oMPLoggerConfigurationField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class ServerConsoleConfigurationLoggerConfigurationEditor
    {
        private string pathField;
        
        private string argumentsField;
        
        public ServerConsoleConfigurationLoggerConfigurationEditor()
        {
            this.pathField = "notepad";
            this.argumentsField = "{0}";
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("notepad")]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("{0}")]
        public string Arguments
        {
            get
            {
                return this.argumentsField;
            }
            set
            {
                this.argumentsField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class ServerConsoleConfigurationServerConfigurationEditor
    {
        private string pathField;
        
        private string argumentsField;
        
        public ServerConsoleConfigurationServerConfigurationEditor()
        {
            this.pathField = "notepad";
            this.argumentsField = "{0}";
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("notepad")]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("{0}")]
        public string Arguments
        {
            get
            {
                return this.argumentsField;
            }
            set
            {
                this.argumentsField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Orbiter.Multiplayer.Server")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    public class ServerConsoleConfigurationTelnetClient
    {
        private string pathField;

        private string argumentsField;
        
        public ServerConsoleConfigurationTelnetClient()
        {
            this.pathField = "puttytel";
            this.argumentsField = "-raw -P {0} localhost";
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("puttytel")]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("-raw -P {0} localhost")]
        public string Arguments
        {
            get
            {
                return this.argumentsField;
            }
            set
            {
                this.argumentsField = value;
            }
        }
    }
}
