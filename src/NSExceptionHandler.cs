/*
 * Holds one handler that is created on first request, and stores a mask for it that nothing here
 * reads.
 */
namespace NextStep {
	public class NSExceptionHandler : NSObject {
		#region Data Members
		public static NSExceptionHandler _exceptionHandler = null;
		public int _mask;
		#endregion

		/// <summary>
		/// Created on the first call and reused afterwards; the field is public, so other code can
		/// replace it.
		/// </summary>
		public static NSExceptionHandler defaultExceptionHandler() {
			if(_exceptionHandler == null) {
				_exceptionHandler = (NSExceptionHandler)new NSExceptionHandler().init();
			}

			return _exceptionHandler;
		}

		public void setExceptionHandlingMask(int mask) {
			_mask = mask;
		}
	}
}
