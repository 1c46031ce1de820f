/*
 * Declares operations over three id-keyed record kinds (account limit groups, authorized groups
 * and auth user info), each with list-all, delete, read, allocate-new-id, count and write calls.
 * Every method reports its outcome as an mfpport ResultCode, and results come back through out
 * parameters.
 */
namespace JaltaVia {
	using JaltaVia.mfpport;

	public interface IMfpPortWrapper {
		/// <summary>
		/// num and ids are returned as two separate out values, so check the ResultCode before
		/// relying on either.
		/// </summary>
		ResultCode GetAccountLimitGroupAll(out ulong num, out ulong[] ids);
		ResultCode GetAuthorizedGroupAll(out ulong num, out ulong[] ids);
		ResultCode GetAuthUserInfoAll(out ulong num, out ulong[] ids);

		ResultCode DeleteAccountLimitGroup(ulong id);
		ResultCode DeleteAuthorizedGroup(ulong id);
		ResultCode DeleteAuthUserInfo(ulong id);

		/// <summary>
		/// Obsolete makes each call to this member raise a compiler warning, and every member below
		/// carries the same mark.
		/// </summary>
		[System.Obsolete("This function is not tested yet.")]
		ResultCode GetAccountLimitGroup(ulong id, out paperLimitType limit);
		[System.Obsolete("This function is not tested yet.")]
		ResultCode GetAuthorizedGroup(ulong id, out powerType acl);
		[System.Obsolete("This function is not tested yet.")]
		ResultCode GetAuthUserInfo(ulong id, out userType user);

		[System.Obsolete("This function is not tested yet.")]
		ResultCode GetNewAccountLimitGroup(out ulong id);
		[System.Obsolete("This function is not tested yet.")]
		ResultCode GetNewAuthorizedGroup(out ulong id);
		[System.Obsolete("This function is not tested yet.")]
		ResultCode GetNewAuthUserInfo(out ulong id);

		[System.Obsolete("This function is not tested yet.")]
		ResultCode CountAccountLimitGroup(out ulong num);
		[System.Obsolete("This function is not tested yet.")]
		ResultCode CountAuthorizedGroup(out ulong num);
		[System.Obsolete("This function is not tested yet.")]
		ResultCode CountAuthUserInfo(out ulong num);

		[System.Obsolete("This function is not tested yet.")]
		ResultCode SetAccountLimitGroup(ulong id, paperLimitType limit);
		[System.Obsolete("This function is not tested yet.")]
		ResultCode SetAuthorizedGroup(ulong id, JaltaVia.mfpport.powerType acl);
		[System.Obsolete("This function is not tested yet.")]
		ResultCode SetAuthUserInfo(ulong id, userType user);
	}
}
