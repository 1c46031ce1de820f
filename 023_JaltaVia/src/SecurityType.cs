/*
 * Lists three transport security choices: plain HTTP, SSL, or encrypted.
 */
namespace JaltaVia {
	using JaltaVia.Server;
	using JaltaVia.mfpif;
	using System.Web.Services.Protocols;

	public enum SecurityType { PlainHttp, SslLayer, Encrypted };

}
