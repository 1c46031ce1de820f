namespace JaltaVia.Server {
	using System.Xml.Serialization;
	using System;
	using System.Web.Services.Protocols;
	using System.Web.Services;
	using System.ComponentModel;
	

	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
	public enum ResultCode {
		
		ok,
		
		[System.Xml.Serialization.XmlEnumAttribute("unsupported-operation")]
		unsupportedoperation,
		
		[System.Xml.Serialization.XmlEnumAttribute("operation-not-available")]
		operationnotavailable,
		
		[System.Xml.Serialization.XmlEnumAttribute("unsupported-attributes")]
		unsupportedattributes,
		
		[System.Xml.Serialization.XmlEnumAttribute("unsupported-attribute-value")]
		unsupportedattributevalue,
		
		[System.Xml.Serialization.XmlEnumAttribute("conflicting-attributes")]
		conflictingattributes,
		
		[System.Xml.Serialization.XmlEnumAttribute("unknown-id")]
		unknownid,
		
		[System.Xml.Serialization.XmlEnumAttribute("access-right-violation")]
		accessrightviolation,
		
		[System.Xml.Serialization.XmlEnumAttribute("storage-full")]
		storagefull,
		
		[System.Xml.Serialization.XmlEnumAttribute("unknown-error")]
		unknownerror,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
	[System.Web.Services.WebServiceBindingAttribute(Name="MfpBinding", Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
	public interface IMfpBinding {
	
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#updateStatus", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: System.Xml.Serialization.XmlElementAttribute("result-code")]
		[System.Web.Services.WebMethod()]
		ResultCode updateStatus([System.Xml.Serialization.XmlElementAttribute("request-id")] string requestid, UpdateStatus status, ulong range, [System.Xml.Serialization.XmlIgnoreAttribute()] bool rangeSpecified, [System.Xml.Serialization.XmlElementAttribute("current-version")] string currentversion, [System.Xml.Serialization.XmlElementAttribute("previous-version")] string previousversion);
	}

	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
	public enum UpdateStatus {
		
		start,
		
		writing,
		
		[System.Xml.Serialization.XmlEnumAttribute("reboot-start")]
		rebootstart,
		
		complete,
		
		[System.Xml.Serialization.XmlEnumAttribute("error-connect")]
		errorconnect,
		
		[System.Xml.Serialization.XmlEnumAttribute("error-format")]
		errorformat,
		
		[System.Xml.Serialization.XmlEnumAttribute("error-writing")]
		errorwriting,
		
		[System.Xml.Serialization.XmlEnumAttribute("error-unknown")]
		errorunknown,
	}
}
