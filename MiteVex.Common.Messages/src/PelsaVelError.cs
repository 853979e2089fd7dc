using MiteVex.Common.Exceptions;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// Exception codes that message classes raise; each is a code of NvExceptionCodes.
	/// </summary>
	public class PelsaVelError {
		/// <summary>
		/// A value outside what the message accepts (an argument error).
		/// </summary>
		public const int kOutOfBounds = NvExceptionCodes.kNvArgument;

		protected PelsaVelError() {}
	}
}
