namespace JaltaVia.mfpif {
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
	public enum JobPaperSize {
		
		AUTO,
		
		LONG,
		
		UNKNOWN,
		
		WLEGAL,
		
		LEDGER,
		
		LEGAL,
		
		FOOLSCAP,
		
		LETTER,
		
		INVOICE,
		
		EXECUTIVE,
		
		A3W,
		
		[System.Xml.Serialization.XmlEnumAttribute("12X18")]
		Item12X18,
		
		[System.Xml.Serialization.XmlEnumAttribute("17X22")]
		Item17X22,
		
		[System.Xml.Serialization.XmlEnumAttribute("22X34")]
		Item22X34,
		
		[System.Xml.Serialization.XmlEnumAttribute("34X44")]
		Item34X44,
		
		[System.Xml.Serialization.XmlEnumAttribute("44X68")]
		Item44X68,
		
		A4W,
		
		[System.Xml.Serialization.XmlEnumAttribute("9X12")]
		Item9X12,
		
		[System.Xml.Serialization.XmlEnumAttribute("13X19")]
		Item13X19,
		
		[System.Xml.Serialization.XmlEnumAttribute("8HALFX13_2FIFTHS")]
		Item8HALFX13_2FIFTHS,
		
		[System.Xml.Serialization.XmlEnumAttribute("8HALFX13HALF")]
		Item8HALFX13HALF,
		
		EXTRA,
		
		EXTRA_LARGE,
		
		EXTRA_SMALL,
		
		UNCERTAIN,
		
		A02,
		
		A0,
		
		A1,
		
		A2,
		
		A3,
		
		A4,
		
		A5,
		
		A6,
		
		B0,
		
		B1,
		
		B2,
		
		B3,
		
		B4,
		
		B5,
		
		B6,
		
		[System.Xml.Serialization.XmlEnumAttribute("8K")]
		Item8K,
		
		[System.Xml.Serialization.XmlEnumAttribute("16K")]
		Item16K,
		
		[System.Xml.Serialization.XmlEnumAttribute("32K")]
		Item32K,
		
		SRA3,
		
		SRA4,
		
		KIKU4,
		
		KIKU8,
		
		A_CUT4,
		
		A_CUT8,
		
		WPOSTCARD,
		
		POSTCARD,
		
		CHOKEI2,
		
		CHOKEI3,
		
		CHOKEI4,
		
		CHOKEI5,
		
		KAKU2,
		
		KAKU3,
		
		KAKU4,
		
		KAKU5,
		
		KAKU6,
		
		KAKU7,
		
		KAKU8,
		
		YOKEI1,
		
		YOKEI2,
		
		YOKEI3,
		
		YOKEI4,
		
		YOKEI5,
		
		YOKEI6,
		
		YOKEI7,
		
		AB_E,
		
		AB_L,
		
		AB_PANORAMA,
		
		AB_CARD_LARGE,
		
		AB_PROOFPHOTO,
		
		AB_CARD_SMALL,
		
		WIDTH_OF_A3_LONG,
		
		WIDTH_OF_A4_LONG,
		
		WIDTH_OF_B4_LONG,
		
		WIDTH_OF_A3,
		
		WIDTH_OF_A4,
		
		WIDTH_OF_B4,
		
		MONARCH,
		
		DL,
		
		C4,
		
		C5,
		
		C6,
		
		C65,
		
		ISOB5,
		
		SIZE6HALF,
		
		SIZE9,
		
		COM10,
		
		INCH_E,
		
		INCH_L,
		
		INCH_PANORAMA,
		
		INCH_CARD_LARGE,
		
		INCH_PROOFPHOTO,
		
		INCH_CARD_SMALL,
		
		CUSTOM,
		
		CUSTOM_LARGE,
		
		CUSTOM_SMALL,
	}
}
