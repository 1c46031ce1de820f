/*
 * Second SOAP client for the same mfpif-service endpoint and binding, covering the vioComposite
 * operations that list, read, create ids for, write and delete settings entries of the three
 * VIO_Param kinds. Every operation names the kind, and most also take an id. Calls follow the same
 * Invoke pattern as the job-log client, with result-code at index 0 and the out values after it.
 * CompositeData carries one entry in three optional parts. The classes at the end wrap the same
 * result arrays for asynchronous completion, checking for an error or cancellation before any
 * value is read.
 */
namespace JaltaVia.mfpport {
    using System;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// SOAP client of the device's settings (vio) operations on the same mfpif-service endpoint.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="MfpBinding", Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public partial class mfpInterface : SoapHttpClientProtocol {

        /// <summary>
        /// As in the other client, Url must be changed to the device's address before any call.
        /// </summary>
        public mfpInterface() {
            this.Url = "http://localhost/mfpif-service";
        }

        /// <summary>
        /// The ids of all entries of one kind.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#vioCompositeAll", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode vioCompositeAll(VIO_Param name, out ulong num, [XmlElementAttribute("id")] out ulong[] ids) {
            // num and ids are read separately, so nothing here checks that num equals ids.Length;
            // ids comes back as repeated id elements.
            object[] results = this.Invoke("vioCompositeAll", new object[] { name });
            num = (ulong)results[1];
            ids = (ulong[])results[2];
            return (ResultCode)results[0];
        }

        /// <summary>
        /// Removes the entry of kind name with the given id; only the result code comes back.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#vioCompositeDelete", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode vioCompositeDelete(VIO_Param name, ulong id) {
            object[] results = this.Invoke("vioCompositeDelete", new object[] { name, id });
            return (ResultCode)results[0];
        }

        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#vioCompositeGet", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode vioCompositeGet(VIO_Param name, ulong id, out CompositeData data) {
            // data is one CompositeData; any part absent from the reply stays null in that field.
            object[] results = this.Invoke("vioCompositeGet", new object[] { name, id });
            data = (CompositeData)results[1];
            return (ResultCode)results[0];
        }

        /// <summary>
        /// A free id for a new entry of one kind.
        /// </summary>
        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#vioCompositeNewId", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode vioCompositeNewId(VIO_Param name, out ulong id) {
            // The id comes back at index 1 as a ulong, the same type vioCompositeSet takes for the
            // entry it writes.
            object[] results = this.Invoke("vioCompositeNewId", new object[] { name });
            id = (ulong)results[1];
            return (ResultCode)results[0];
        }

        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#vioCompositeNum", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode vioCompositeNum(VIO_Param name, out ulong num) {
            // Returns only num, unlike vioCompositeAll, which also returns the ids.
            object[] results = this.Invoke("vioCompositeNum", new object[] { name });
            num = (ulong)results[1];
            return (ResultCode)results[0];
        }

        [SoapDocumentMethodAttribute("urn:schemas-sharp-jp:service:mfp-1-1#vioCompositeSet", RequestNamespace="urn:schemas-sharp-jp:service:mfp-1-1", ResponseNamespace="urn:schemas-sharp-jp:service:mfp-1-1", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElementAttribute("result-code")]
        public ResultCode vioCompositeSet(VIO_Param name, ulong id, CompositeData data) {
            // name, id and data are sent in that order; the reply holds only the result code.
            object[] results = this.Invoke("vioCompositeSet", new object[] { name, id, data });
            return (ResultCode)results[0];
        }
    }

    /// <summary>
    /// The kinds of entries the vioComposite operations handle.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum VIO_Param {
        /// <summary>
        /// The values have no XmlEnum attributes, so each is sent under its own member name.
        /// </summary>
        VIO_AccountLimitGroup,
        VIO_AuthorizedGroup,
        VIO_AuthUserInfo,
    }

    /// <summary>
    /// One entry; only the member of its kind is filled.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public partial class CompositeData {
        /// <summary>
        /// Each field is a separate element; the XmlSerializer writes a reference field only when
        /// it is not null, so setting one part sends one part.
        /// </summary>
        [XmlElementAttribute("pages-limit")]
        public paperLimitType pagesLimit;

        /// <summary>
        /// authority and user have no XmlElement attribute and go out under their field names.
        /// </summary>
        public powerType authority;

        public userType user;
    }

    /// <summary>
    /// An account limit group: a page limit for a color mode.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public partial class paperLimitType {
        [XmlElementAttribute("group-name")]
        public string groupname;

        /// <summary>
        /// color and limit are written under their field names; limit is a ulong, so it cannot be
        /// negative.
        /// </summary>
        public ColorType color;

        public ulong limit;
    }

    /// <summary>
    /// An authorized group: the jobs and settings its members may use.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public partial class powerType {
        [XmlElementAttribute("group-name")]
        public string groupname;

        /// <summary>
        /// job and system are unwrapped arrays: each item is its own job or system element, with no
        /// enclosing list element.
        /// </summary>
        [XmlElementAttribute("job")]
        public JobSettings[] job;

        [XmlElementAttribute("system")]
        public SystemSettings[] system;
    }

    /// <summary>
    /// A user account and the groups it belongs to.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public partial class userType {
        [XmlElementAttribute("login-name")]
        public string loginname;

        [XmlElementAttribute("user-name")]
        public string username;

        /// <summary>
        /// Both group fields are ulong values, the same type as the ids the vioComposite operations
        /// take and return.
        /// </summary>
        [XmlElementAttribute("authorized-group")]
        public ulong authorizedgroup;

        [XmlElementAttribute("limit-group")]
        public ulong limitgroup;
    }

    public partial class vioCompositeAllCompletedEventArgs : AsyncCompletedEventArgs {
        /// <summary>
        /// Result array in the same layout that Invoke returns for vioCompositeAll: result code,
        /// num, ids.
        /// </summary>
        private object[] results;

        /// <summary>
        /// Internal, so only code in this assembly creates these arguments; the base class keeps
        /// the error, the cancel flag and the user state.
        /// </summary>
        internal vioCompositeAllCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// RaiseExceptionIfNecessary throws before results is read if the call failed
        /// (TargetInvocationException wrapping the error) or was cancelled
        /// (InvalidOperationException).
        /// </summary>
        public ResultCode Result { get { this.RaiseExceptionIfNecessary(); return (ResultCode)this.results[0]; } }
        public ulong num { get { this.RaiseExceptionIfNecessary(); return (ulong)this.results[1]; } }
        public ulong[] ids { get { this.RaiseExceptionIfNecessary(); return (ulong[])this.results[2]; } }
    }

    public partial class vioCompositeDeleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        /// <summary>
        /// Delete carries only a result code, so results[0] is all this class reads.
        /// </summary>
        internal vioCompositeDeleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result { get { this.RaiseExceptionIfNecessary(); return (ResultCode)this.results[0]; } }
    }

    public partial class vioCompositeGetCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal vioCompositeGetCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result { get { this.RaiseExceptionIfNecessary(); return (ResultCode)this.results[0]; } }
        /// <summary>
        /// data is cast only after the same error and cancellation check as Result.
        /// </summary>
        public CompositeData data { get { this.RaiseExceptionIfNecessary(); return (CompositeData)this.results[1]; } }
    }

    public partial class vioCompositeNewIdCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal vioCompositeNewIdCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result { get { this.RaiseExceptionIfNecessary(); return (ResultCode)this.results[0]; } }
        /// <summary>
        /// id sits at index 1, as in the synchronous vioCompositeNewId.
        /// </summary>
        public ulong id { get { this.RaiseExceptionIfNecessary(); return (ulong)this.results[1]; } }
    }

    public partial class vioCompositeNumCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal vioCompositeNumCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public ResultCode Result { get { this.RaiseExceptionIfNecessary(); return (ResultCode)this.results[0]; } }
        /// <summary>
        /// num sits at index 1, after the result code.
        /// </summary>
        public ulong num { get { this.RaiseExceptionIfNecessary(); return (ulong)this.results[1]; } }
    }

    public partial class vioCompositeSetCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal vioCompositeSetCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Set returns only the result code.
        /// </summary>
        public ResultCode Result { get { this.RaiseExceptionIfNecessary(); return (ResultCode)this.results[0]; } }
    }

    public partial class vioGetValueCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal vioGetValueCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Only the result code is read from results; any further elements in the array are
        /// ignored.
        /// </summary>
        public ResultCode Result { get { this.RaiseExceptionIfNecessary(); return (ResultCode)this.results[0]; } }
    }

    public partial class vioSetValueCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal vioSetValueCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// Same shape as the class above: one result code behind the error and cancellation check.
        /// </summary>
        public ResultCode Result { get { this.RaiseExceptionIfNecessary(); return (ResultCode)this.results[0]; } }
    }
}
