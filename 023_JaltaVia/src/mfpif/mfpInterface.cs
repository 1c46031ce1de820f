/*
 * Typed SOAP client for the device's mfpif service, plus the XML types of the job log it returns.
 * Each public method passes its in parameters to SoapHttpClientProtocol.Invoke under the
 * operation's name, which sends a document/literal wrapped request to Url and returns an object
 * array. In that array, element 0 is the result-code and the following elements are the out values
 * in declaration order. Url points at localhost until the caller sets it to the device, and
 * transport or SOAP faults surface as exceptions from Invoke rather than as a ResultCode.
 */
namespace JaltaVia.mfpif {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// SOAP client of the device's mfpif service (http(s)://address/mfpif-service).
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="MfpBinding", Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public partial class mfpInterface : SoapHttpClientProtocol {

        /// <summary>
        /// Callers assign Url to the device's address before calling any operation; otherwise
        /// requests go to the local machine.
        /// </summary>
        public mfpInterface() {
            this.Url = "http://localhost/mfpif-service";
        }

        /// <summary>
        /// Asks the device to export the given cloning categories; datauri is where the data can
        /// then be fetched with HTTP GET.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#exportData", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode exportData([XmlElementAttribute("category")] CategoryItem[] category, string password, [XmlElementAttribute("data-uri")] out string datauri) {
            // category goes out as repeated category elements with no wrapper element, one per
            // array item, in array order.
            object[] results = this.Invoke("exportData", new object[] { category, password });
            // Index 1 is the data-uri element; the reply carries only this address and the result
            // code, not the exported data itself.
            datauri = (string)results[1];
            return (ResultCode)results[0];
        }

        /// <summary>
        /// Asks the device to take cloning data; datauri is where the data is to be sent with
        /// HTTP POST.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#importData", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode importData(string password, [XmlElementAttribute("data-uri")] out string datauri) {
            // Only the password is sent; the data to import is not part of this request.
            object[] results = this.Invoke("importData", new object[] { password });
            datauri = (string)results[1];
            return (ResultCode)results[0];
        }

        /// <summary>
        /// Asks the device to fetch firmware from chptr and to report its progress to rpturi.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#requestUpdate", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode requestUpdate([XmlElementAttribute("request-id")] string requestid, [XmlElementAttribute("firmware-uri")] string chptr, [XmlElementAttribute("server-name")] string serverName, [XmlElementAttribute("report-uri")] string rpturi, [XmlElementAttribute("firmware-certificate")] string chptrcert) {
            // All five values go out as strings in this order, each under the element name of its
            // XmlElement attribute; the reply holds only the result code.
            object[] results = this.Invoke("requestUpdate", new object[] { requestid, chptr, serverName, rpturi, chptrcert });
            return (ResultCode)results[0];
        }

        /// <summary>
        /// Asks the device to capture images with the simulation code and to send them to rpturi.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#simData", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode simData(string code, [XmlElementAttribute("report-uri")] string rpturi) {
            // code has no XmlElement attribute, so it is sent as an element named after the
            // parameter itself.
            object[] results = this.Invoke("simData", new object[] { code, rpturi });
            return (ResultCode)results[0];
        }

        /// <summary>
        /// Reads the device's job log from jobid on, at most maxresults entries.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#getJobLog", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode getJobLog([XmlElementAttribute("job-id")] ulong jobid, [XmlIgnoreAttribute()] bool jobidSpecified, [XmlElementAttribute("max-results")] ulong maxresults, [XmlIgnoreAttribute()] bool maxresultsSpecified, [XmlElementAttribute("device-info")] out DeviceInfo devinfo, [XmlElementAttribute("job")] out Job[] jobs, [XmlElementAttribute("more-results")] out bool moreresults) {
            // jobidSpecified and maxresultsSpecified follow the XmlSerializer Specified
            // convention: when one is false, the matching job-id or max-results element is left
            // out of the request.
            object[] results = this.Invoke("getJobLog", new object[] { jobid, jobidSpecified, maxresults, maxresultsSpecified });
            devinfo = (DeviceInfo)results[1];
            // Each job element of the reply becomes one array item; index 3 is the more-results
            // flag.
            jobs = (Job[])results[2];
            moreresults = (bool)results[3];
            return (ResultCode)results[0];
        }

        /// <summary>
        /// Sends one RequestType value and returns only the result code; no other data comes back.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#managePower", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode managePower(RequestType request) {
            object[] results = this.Invoke("managePower", new object[] { request });
            return (ResultCode)results[0];
        }
    }

    /// <summary>
    /// The device a job log comes from.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public partial class DeviceInfo {
        /// <summary>
        /// The XmlElement names map the hyphenated element names of the reply onto these fields.
        /// </summary>
        [XmlElementAttribute("model-name")]
        public string modelname;

        [XmlElementAttribute("serial-number")]
        public string serialnumber;
    }

    /// <summary>
    /// One entry of the device's job log.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public partial class Job {
        [XmlElementAttribute("job-id")]
        public ulong jobid;

        [XmlElementAttribute("job-mode")]
        public JobMode jobmode;

        [XmlElementAttribute("job-result")]
        public JobResult jobresult;

        [XmlElementAttribute("color-mode")]
        public ColorMode colormode;

        [XmlElementAttribute("user-name")]
        public string username;

        /// <summary>
        /// With no XmlElement attribute, pages is read from an element named pages, the field name
        /// itself.
        /// </summary>
        public ulong pages;
    }
}
