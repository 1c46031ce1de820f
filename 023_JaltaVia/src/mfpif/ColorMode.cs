namespace JaltaVia.mfpif {
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
	public enum ColorMode {
		
		MONOCHROME,
		
		[System.Xml.Serialization.XmlEnumAttribute("FULL-COLOR")]
		FULLCOLOR,
		
		[System.Xml.Serialization.XmlEnumAttribute("TRIPLE-COLOR")]
		TRIPLECOLOR,
		
		[System.Xml.Serialization.XmlEnumAttribute("DUAL-COLOR")]
		DUALCOLOR,
		
		[System.Xml.Serialization.XmlEnumAttribute("SINGLE-COLOR")]
		SINGLECOLOR,
	}
}
