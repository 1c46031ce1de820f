namespace JaltaVia.mfpif {
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
	public enum DuplexMode {
		
		[System.Xml.Serialization.XmlEnumAttribute("")]
		Item,
		
		COPY_SS,
		
		COPY_SD,
		
		COPY_DS,
		
		COPY_DD,
		
		[System.Xml.Serialization.XmlEnumAttribute("1SIDED")]
		Item1SIDED,
		
		[System.Xml.Serialization.XmlEnumAttribute("2SIDED")]
		Item2SIDED,
		
		BOOK,
		
		TABLET,
		
		PAMPHLET,
		
		[System.Xml.Serialization.XmlEnumAttribute("2SIDED_BOOKLET")]
		Item2SIDED_BOOKLET,
		
		[System.Xml.Serialization.XmlEnumAttribute("2SIDED_TABLET")]
		Item2SIDED_TABLET,
	}
}
