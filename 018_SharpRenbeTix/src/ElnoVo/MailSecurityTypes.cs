/*
 * Enumerates the mail connection security choices, numbered from zero: None, SSL and TLS.
 */
using Sharp.RenbeTix.SHPenData;

namespace Sharp.RenbeTix.ElnoVo
{
	public enum MailSecurityTypes
	{
		None,
		SSL,
		TLS
	}
}
