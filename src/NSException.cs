/*
 * Carries a name, a reason and an optional user dictionary as a .NET exception. raise throws one
 * directly, and exceptionWithName builds one with a dictionary.
 */
namespace NextStep {
	using System;

	public class NSException : System.Exception {
		#region Data Members
		private string _name = null;
		private string _reason = null;
		private NSDictionary _userInfo = null;
		#endregion

		#region NSException manipulation
		public void printStackTrace() {
		}
		#endregion

		public static void raise(string name, string reason) {
			throw new NSException(name, reason);
		}

		/// <summary>
		/// Formats as the name, a colon and the reason; the user dictionary is left out.
		/// </summary>
		public override string ToString() {
			return (_name + ": " + _reason);
		}

		public NSException(string name, string reason, NSDictionary userInfo) {
			this._name = name;
			this._reason = reason;
			this._userInfo = userInfo;
		}

		/// <summary>
		/// Leaves _userInfo null.
		/// </summary>
		public NSException(string name, string reason) {
			this._name = name;
			this._reason = reason;
		}


		public static NSException exceptionWithName(string name, string reason, NSDictionary userInfo) {

			return new NSException(name, reason, userInfo);
		}
	}
}
