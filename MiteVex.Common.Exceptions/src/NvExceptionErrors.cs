namespace MiteVex.Common.Exceptions {

   /// <summary>
   /// Error names used by the message parser; each stands for a code in NvExceptionCodes.
   /// </summary>
   public enum NvExceptionErrors {
      GeneralError = NvExceptionCodes.kPelsaVelParseError
   }
}
