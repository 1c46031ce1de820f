/*
 * Wraps a generated mfpport.mfpInterface proxy so that records on a device can be listed, counted,
 * read, written, given new ids and deleted. Each public method fixes a VIO_Param selector and
 * forwards to one of six shared helpers. The Get and Set methods move a single field out of, or
 * into, a CompositeData. The constructor stores the DeviceProperties and points the proxy at the
 * device Address plus /mfpif-service over http. The two-argument constructor then rewrites that
 * URL by SecurityType and, for Encrypted, installs a certificate check. Every helper returns only
 * ResultCode.ok and turns any other outcome into an MfpIfException.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using System.Web.Services.Protocols;
using JaltaVia.mfpport;

namespace JaltaVia
{
    public class MfpPortWrapperImpl : IMfpPortWrapper
    {
        /// <summary>
        /// The proxy every helper calls. A proxy assigned through the Mfpif setter keeps whatever
        /// Url it carries rather than the one built here.
        /// </summary>
        private mfpport.mfpInterface mfpif;
        /// <summary>
        /// Joined to the device Address with nothing in between, so it supplies the leading slash
        /// of the service path.
        /// </summary>
        protected static readonly String serviceAppName = "/mfpif-service";
        /// <summary>
        /// Assigned before createMfpif runs and read again by updateMfpif, so both URLs use the
        /// same Address.
        /// </summary>
        protected DeviceProperties deviceinfo;


        /// <summary>
        /// accessing the wrapped mfpport instance.
        /// </summary>
        public mfpport.mfpInterface Mfpif
        {
            get { return this.mfpif; }
            set { this.mfpif = value; }
        }


        /// <summary>
        /// Constructs a MfpInterface object with a device properties.
        /// </summary>
        /// <param name="device">the device properities</param>
        public MfpPortWrapperImpl(DeviceProperties device)
        {
            deviceinfo = device;
            // createMfpif ignores its parameter and reads the deviceinfo field. The assignment
            // above must therefore come first; reordering would make it read a null field, and the
            // resulting exception would surface as InvalidArgument.
            createMfpif(device);
        }


        /// <summary>
        /// Runs the one-argument constructor first, so the proxy already holds an http URL that
        /// updateMfpif then replaces according to the security type.
        /// </summary>
        public MfpPortWrapperImpl(DeviceProperties device, SecurityType type)
            : this(device)
        {
            updateMfpif(type);
        }

        /// <summary>
        /// Certificate check installed for SecurityType.Encrypted. It accepts the server
        /// certificate only when the platform reports no policy errors, and ignores sender,
        /// certificate and chain.
        /// </summary>
        private bool OnRemoteCertificateValidationCallback(
        object sender, X509Certificate certificate, 
        X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // SslPolicyErrors is a flags value, so any single error, such as a name mismatch or a
            // chain failure, makes it differ from None and the TLS connection fails.
            return sslPolicyErrors.Equals(SslPolicyErrors.None);

        }

        /// <summary>
        /// create the mfpif object.
        /// </summary>
        /// <param name="device">the device properties</param>
        private void createMfpif(DeviceProperties device)
        {
            this.mfpif = new mfpport.mfpInterface();
            try
            {
                // Joins the http scheme, the scheme delimiter, Address and serviceAppName. Uri
                // throws when the joined text is not a valid URI, and AbsoluteUri yields the
                // normalized string the proxy stores.
                this.mfpif.Url = new Uri(Uri.UriSchemeHttp + Uri.SchemeDelimiter + deviceinfo.Address + serviceAppName).AbsoluteUri;
            }
            catch (Exception exp) {
                // Any URL failure surfaces as InvalidArgument with the flag false, keeping the
                // original exception as the inner exception, so callers handle a single exception
                // type.
                throw new MfpIfException(FaultCode.InvalidArgument, false, exp.Message, exp);
            }
        }

        /// <summary>
        /// update the mfpif object url for the security type.
        /// </summary>
        /// <param name="type">the security type</param>
        private void updateMfpif(SecurityType type)
        {
            try
            {
                // SecurityType.PlainHttp selects http; every other type selects https on the same host
                // and path.
                if (type == SecurityType.PlainHttp)
                {

                    this.mfpif.Url = new Uri(Uri.UriSchemeHttp + Uri.SchemeDelimiter + deviceinfo.Address + serviceAppName).AbsoluteUri;
                }
                else
                {
                    this.mfpif.Url = new Uri(Uri.UriSchemeHttps + Uri.SchemeDelimiter + deviceinfo.Address + serviceAppName).AbsoluteUri;
                }

                // Only Encrypted installs the callback; any other https type keeps whatever
                // certificate validation the process already has.
                if (type == SecurityType.Encrypted)
                {
                    // ServerCertificateValidationCallback is a static property. This assignment
                    // replaces any earlier callback and applies to every later https request in
                    // the application domain, not only to this proxy.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                    OnRemoteCertificateValidationCallback);
                }

            }
            catch (Exception exp)
            {
                // Wraps a URI failure as InvalidArgument with the flag false, matching
                // createMfpif.
                throw new MfpIfException(FaultCode.InvalidArgument, false, exp.Message, exp);
            }
            

        }


        /// <summary>
        /// Lists the records of the kind chosen by name: num receives their count and ids their
        /// identifiers. Like the other five helpers, it only ever returns ResultCode.ok, and every
        /// other outcome leaves as an MfpIfException, so callers never see a non-ok code.
        /// </summary>
        protected mfpport.ResultCode vioCompositeAll(VIO_Param name, out ulong num, out ulong[] ids) {
            try
            {
               
                mfpport.ResultCode result = mfpif.vioCompositeAll(name, out num, out ids);

                // Any code other than ok becomes NotAvailable with the flag true, using the code's
                // name as the message.
                if (result == ResultCode.ok)
                {
                    return result;
                }
                else
                {
                    throw new MfpIfException(FaultCode.NotAvailable, true, result.ToString());
                }
            }
            catch (MfpIfException actIfExp)
            {
                // Rethrown unchanged so that the NotAvailable raised just above is not caught
                // again by the general handler below and relabelled NetworkError.
                throw actIfExp;
            }
            catch (SoapException soapExp)
            {
                // A SoapException carries a fault returned by the service; it is mapped to
                // InvalidArgument with the flag false.
                throw new MfpIfException(FaultCode.InvalidArgument, false, soapExp.Message, soapExp);
            }
            catch (Exception exp)
            {
                // Anything else, such as a WebException from a failed connection, becomes
                // NetworkError with the flag true. It sits last so the two more specific catches
                // above are tried first.
                throw new MfpIfException(FaultCode.NetworkError, true, exp.Message, exp);

            }
        }

        /// <summary>
        /// Deletes the record with the given id of the chosen kind, with the same result and
        /// exception mapping as vioCompositeAll.
        /// </summary>
        protected mfpport.ResultCode vioCompositeDelete(VIO_Param name, ulong id)
        {
            try
            {
                mfpport.ResultCode result = mfpif.vioCompositeDelete(name, id);

                if (result == ResultCode.ok)
                {
                    return result;
                }
                else
                {
                    throw new MfpIfException(FaultCode.NotAvailable, true, result.ToString());
                }
            }
            catch (MfpIfException actIfExp)
            {
                throw actIfExp;
            }
            catch (SoapException soapExp)
            {
                throw new MfpIfException(FaultCode.InvalidArgument, false, soapExp.Message, soapExp);
            }
            catch (Exception exp)
            {
                throw new MfpIfException(FaultCode.NetworkError, true, exp.Message, exp);

            }
        }

        /// <summary>
        /// Reads one record into data. Under the same mapping a returned result is always ok, and
        /// when an exception is thrown the caller receives no data.
        /// </summary>
        protected mfpport.ResultCode vioCompositeGet(VIO_Param name, ulong id, out CompositeData data)
        {
            try
            {
                mfpport.ResultCode result = mfpif.vioCompositeGet(name, id, out data);

                if (result == ResultCode.ok)
                {
                    return result;
                }
                else
                {
                    throw new MfpIfException(FaultCode.NotAvailable, true, result.ToString());
                }
           
            }
            catch (MfpIfException actIfExp)
            {
                throw actIfExp;
            }
            catch (SoapException soapExp)
            {
                throw new MfpIfException(FaultCode.InvalidArgument, false, soapExp.Message, soapExp);
            }
            catch (Exception exp)
            {
                throw new MfpIfException(FaultCode.NetworkError, true, exp.Message, exp);

            }
        }

        /// <summary>
        /// Obtains an id for the chosen kind from the proxy's vioCompositeNewId, with the same
        /// mapping as vioCompositeAll.
        /// </summary>
        protected mfpport.ResultCode vioCompositeNewId(VIO_Param name, out ulong id)
        {
            try
            {
                mfpport.ResultCode result = mfpif.vioCompositeNewId(name, out id);

                if (result == ResultCode.ok)
                {
                    return result;
                }
                else
                {
                    throw new MfpIfException(FaultCode.NotAvailable, true, result.ToString());
                }
              
            }
            catch (MfpIfException actIfExp)
            {
                throw actIfExp;
            }
            catch (SoapException soapExp)
            {
                throw new MfpIfException(FaultCode.InvalidArgument, false, soapExp.Message, soapExp);
            }
            catch (Exception exp)
            {
                throw new MfpIfException(FaultCode.NetworkError, true, exp.Message, exp);

            }
        }

        /// <summary>
        /// Returns only the count of the chosen kind, whereas vioCompositeAll returns both the
        /// count and the ids.
        /// </summary>
        protected mfpport.ResultCode vioCompositeNum(VIO_Param name, out ulong num)
        {
            try
            {

                mfpport.ResultCode result = mfpif.vioCompositeNum(name, out num);

                if (result == ResultCode.ok)
                {
                    return result;
                }
                else
                {
                    throw new MfpIfException(FaultCode.NotAvailable, true, result.ToString());
                }
            }
            catch (MfpIfException actIfExp)
            {
                throw actIfExp;
            }
            catch (SoapException soapExp)
            {
                throw new MfpIfException(FaultCode.InvalidArgument, false, soapExp.Message, soapExp);
            }
            catch (Exception exp)
            {
                throw new MfpIfException(FaultCode.NetworkError, true, exp.Message, exp);

            }
        }

        /// <summary>
        /// Writes data to the record with the given id. The callers here fill only the
        /// CompositeData field that matches name.
        /// </summary>
        protected mfpport.ResultCode vioCompositeSet(VIO_Param name, ulong id, CompositeData data)
        {
            try
            {
                mfpport.ResultCode result = mfpif.vioCompositeSet(name, id, data);

                if (result == ResultCode.ok)
                {
                    return result;
                }
                else
                {
                    throw new MfpIfException(FaultCode.NotAvailable, true, result.ToString());
                }
            }
            catch (MfpIfException actIfExp)
            {
                throw actIfExp;
            }
            catch (SoapException soapExp)
            {
                throw new MfpIfException(FaultCode.InvalidArgument, false, soapExp.Message, soapExp);
            }
            catch (Exception exp)
            {
                throw new MfpIfException(FaultCode.NetworkError, true, exp.Message, exp);

            }
        }



        #region AbstractXDM Funcations

        /// <summary>
        /// 全アカウント防管理制限カウンターグループ情報のインデックス番号及びリソースの総数番号を取得する
        /// </summary>
        /// <param name="num"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public mfpport.ResultCode GetAccountLimitGroupAll(out ulong num, out ulong[] ids)
        {
            // The three All methods differ only in the VIO_Param they pass; num and ids come
            // straight from the device reply.
            return vioCompositeAll(VIO_Param.VIO_AccountLimitGroup, out num, out ids);
        }

        /// <summary>
        /// 全権限グループ情報のインデックスを取得する
        /// </summary>
        /// <param name="num"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public mfpport.ResultCode GetAuthorizedGroupAll(out ulong num, out ulong[] ids)
        {
            return vioCompositeAll(VIO_Param.VIO_AuthorizedGroup, out num, out ids);
        }

        /// <summary>
        /// 全認証ログインユーザの情報インデックス的番号とリソースの総数を取得する
        /// </summary>
        /// <param name="num"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public mfpport.ResultCode GetAuthUserInfoAll(out ulong num, out ulong[] ids)
        {
            return vioCompositeAll(VIO_Param.VIO_AuthUserInfo, out num, out ids);
        }

        /// <summary>
        /// IDの対応する防管理制限カウンターグループ情報を削除する
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public mfpport.ResultCode DeleteAccountLimitGroup(ulong id)
        {
            // The Delete methods forward the id without checking it, so the device's answer alone
            // decides success.
            return vioCompositeDelete(VIO_Param.VIO_AccountLimitGroup, id);
        }

        /// <summary>
        /// IDの対応する権限グループを削除する
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public mfpport.ResultCode DeleteAuthorizedGroup(ulong id)
        {
            return vioCompositeDelete(VIO_Param.VIO_AuthorizedGroup, id);
        }

        /// <summary>
        /// IDの対応するアカウント情報を削除する
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public mfpport.ResultCode DeleteAuthUserInfo(ulong id)
        {
            return vioCompositeDelete(VIO_Param.VIO_AuthUserInfo, id);
        }

        /// <summary>
        /// IDの対応する防管理制限カウンターグループ情報を取得する
        /// </summary>
        /// <param name="id"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode GetAccountLimitGroup(ulong id, out paperLimitType limit)
        {
            // Assigned first so the out parameter has a value before the call that may throw.
            limit = null;
            CompositeData data = new CompositeData();
            // vioCompositeGet throws for every non-ok code, so whenever it returns, result is ok
            // and the check below passes.
            ResultCode result = vioCompositeGet(VIO_Param.VIO_AccountLimitGroup, id, out data);

            if (result == ResultCode.ok)
            {
                // Only pagesLimit is taken from the reply; the other CompositeData fields are left
                // unread.
                limit = data.pagesLimit;
            }
            return result;
        }

        /// <summary>
        /// 指定したIDの権限グループを取得する
        /// </summary>
        /// <param name="id"></param>
        /// <param name="acl"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode GetAuthorizedGroup(ulong id, out powerType acl)
        {
            acl = null;
            CompositeData data = new CompositeData();
            ResultCode result = vioCompositeGet(VIO_Param.VIO_AuthorizedGroup, id, out data);

            if (result == ResultCode.ok)
            {
                // Same pattern as GetAccountLimitGroup, but takes the authority field.
                acl = data.authority;
            }
            return result;
        }

        /// <summary>
        /// IDの対応するアカウント情報を取得する
        /// </summary>
        /// <param name="id"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode GetAuthUserInfo(ulong id, out userType user)
        {
            user = null;
            CompositeData data = new CompositeData();
            ResultCode result = vioCompositeGet(VIO_Param.VIO_AuthUserInfo, id, out data);

            if (result == ResultCode.ok)
            {
                // Takes the user field from the reply.
                user = data.user;
            }
            return result;
        }

        /// <summary>
        /// 防管理制限カウンターグループ情報の空のIDを取得する
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode GetNewAccountLimitGroup(out ulong id)
        {
            // The NewId, Count and Delete methods each map one-to-one onto the three kinds:
            // AccountLimitGroup, AuthorizedGroup and AuthUserInfo.
            return vioCompositeNewId(VIO_Param.VIO_AccountLimitGroup, out id);
        }

        /// <summary>
        /// 空のIDの権限グループを取得する
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode GetNewAuthorizedGroup(out ulong id)
        {
            return vioCompositeNewId(VIO_Param.VIO_AuthorizedGroup, out id);
        }

        /// <summary>
        /// 空のユーザアカウント情報を取得する
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode GetNewAuthUserInfo(out ulong id)
        {
            return vioCompositeNewId(VIO_Param.VIO_AuthUserInfo, out id);
        }

        /// <summary>
        /// 防管理制限カウンターグループ情報を数える
        /// </summary>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode CountAccountLimitGroup(out ulong num)
        {
            // Returns only the total; GetAccountLimitGroupAll gives the ids as well.
            return vioCompositeNum(VIO_Param.VIO_AccountLimitGroup, out num);
        }

        /// <summary>
        /// 権限グループを数える
        /// </summary>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode CountAuthorizedGroup(out ulong num)
        {
            return vioCompositeNum(VIO_Param.VIO_AuthorizedGroup, out num);
        }

        /// <summary>
        /// 登録されているアカウント情報を数える
        /// </summary>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode CountAuthUserInfo(out ulong num)
        {
            return vioCompositeNum(VIO_Param.VIO_AuthUserInfo, out num);
        }

        /// <summary>
        /// IDの対応する防管理制限カウンターグループ情報を設定する
        /// </summary>
        /// <param name="id"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode SetAccountLimitGroup(ulong id, paperLimitType limit)
        {
            // A fresh CompositeData carries only one filled field, so the kind and the field must
            // match: AccountLimitGroup with pagesLimit, AuthorizedGroup with authority,
            // AuthUserInfo with user.
            CompositeData data = new CompositeData();
            data.pagesLimit = limit;
            return vioCompositeSet(VIO_Param.VIO_AccountLimitGroup, id, data);
        }

        /// <summary>
        /// IDの対応する権限グループを設定する
        /// </summary>
        /// <param name="id"></param>
        /// <param name="acl"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode SetAuthorizedGroup(ulong id, powerType acl)
        {
            CompositeData data = new CompositeData();
            data.authority = acl;
            // Pairs VIO_AuthorizedGroup with the authority field.
            return vioCompositeSet(VIO_Param.VIO_AuthorizedGroup, id, data);
        }

        /// <summary>
        /// IDの対応するアカウント情報を設定する
        /// </summary>
        /// <param name="id"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        [Obsolete("This function is not tested yet.")]
        public mfpport.ResultCode SetAuthUserInfo(ulong id, userType user)
        {
            CompositeData data = new CompositeData();
            data.user = user;
            // Pairs VIO_AuthUserInfo with the user field.
            return vioCompositeSet(VIO_Param.VIO_AuthUserInfo, id, data);
        }

        #endregion
    }
}
