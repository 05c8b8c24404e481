/*
 * Holds constants for admin transactions: the current version 5.4 as separate major and minor
 * parts, and the error id strings for an invalid old or new password, a failed operation and a
 * failed consistency check.
 */
using com.obrotro.wing.core.xmlclient;

namespace Private.XML_Protocols.xmlclient.transactions.admin {
	public class AdminDtd {
		public static readonly int currentVersionMajor = 5;
		public static readonly int currentVersionMinor = 4;

		public static readonly string ErrorId_old_password_invalid =
			"old-password-invalid";
		public static readonly string ErrorId_new_password_invalid =
			"new-password-invalid";
		public static readonly string ErrorId_operation_failed =
			"operation-failed";
		public static readonly string ErrorId_failed_consistency_check =
			"failed-consistency-check";
	}
}
