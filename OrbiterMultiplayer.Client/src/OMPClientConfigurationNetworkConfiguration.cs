namespace Orbiter.Multiplayer {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Orbiter.Multiplayer.Server")]
    public enum OMPClientConfigurationNetworkConfiguration {
        
        /// <remarks/>
        CustomSTUN,
        
        /// <remarks/>
        Standard,
        
        /// <remarks/>
        Server,

		/// <remarks/>
		Custom,
    }
}
