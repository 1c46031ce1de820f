namespace JaltaVia.mfpif {
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
	public enum CategoryItem {
		
		all,
		
		[System.Xml.Serialization.XmlEnumAttribute("address-book")]
		addressbook,
		
		[System.Xml.Serialization.XmlEnumAttribute("user-info")]
		userinfo,
		
		[System.Xml.Serialization.XmlEnumAttribute("preset-text-copy")]
		presettextcopy,
		
		[System.Xml.Serialization.XmlEnumAttribute("job-program")]
		jobprogram,
		
		[System.Xml.Serialization.XmlEnumAttribute("preset-text-scan")]
		presettextscan,
		
		metadata,
		
		@default,
		
		tray,
		
		[System.Xml.Serialization.XmlEnumAttribute("fax-receive")]
		faxreceive,
		
		[System.Xml.Serialization.XmlEnumAttribute("print-condition")]
		printcondition,
		
		[System.Xml.Serialization.XmlEnumAttribute("user-control")]
		usercontrol,
		
		energy,
		
		operation,
		
		[System.Xml.Serialization.XmlEnumAttribute("device-control")]
		devicecontrol,
		
		copy,
		
		printer,
		
		imagesend,
		
		fax,
		
		[System.Xml.Serialization.XmlEnumAttribute("internet-fax")]
		internetfax,
		
		scan,
		
		[System.Xml.Serialization.XmlEnumAttribute("document-filing")]
		documentfiling,
		
		security,
		
		osa,
		
		network,
		
		application,
		
		[System.Xml.Serialization.XmlEnumAttribute("email-status")]
		emailstatus,
		
		[System.Xml.Serialization.XmlEnumAttribute("port-control")]
		portcontrol,
		
		[System.Xml.Serialization.XmlEnumAttribute("custom-link")]
		customlink,
		
		[System.Xml.Serialization.XmlEnumAttribute("operation-image")]
		operationimage,
		
		[System.Xml.Serialization.XmlEnumAttribute("osa-image")]
		osaimage,
	}
}
