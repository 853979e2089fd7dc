namespace MiteVex.Common.Exceptions {

   /// <summary>
   /// Mitevex Enums
   /// </summary>
   public class NvExceptionCodes {
      /// <summary>
      /// Values greater than 0 and less than 10,000 are fatal exceptions.
      /// </summary>
      public const int kFatal = 0;
      /// <summary>
      /// Fatal codes must stay between 1 and 9999. The marker kFatal itself is 0, and Severity
      /// reports 0 as kInvalid.
      /// </summary>
      public const int kEventTypeParameterTagsIndexOutOfRange = 1;
      public const int kRequiredConfigParameterMissing = 2;
      public const int kIncompatibleState = 3;
      public const int kConfigFileNotFound = 4;

      /// <summary>
      /// Values greater than 10,000 and less than 20,000 are errors.
      /// </summary>
      public const int kError = 10000;
      /// <summary>
      /// Error codes must stay between 10001 and 19999. A new code placed at exactly 10000 or 20000
      /// would be reported as kInvalid.
      /// </summary>
      public const int kPelsaVelParseError = 10001;
      public const int kNvArgument = 10002;
      public const int kCouldNotCreateArchiveFile = 10003;
      public const int kCouldNotGetObjectDbId = 10004;
      public const int kObjectNotNewOnInsert = 10005;
      public const int kObjectIdNotZeroOnInsert = 10006;
      public const int kObjectNotFound = 10007;
      public const int kObjectStatusBadOnUpdate = 10008;
      public const int kClassNotInitialized = 10009;
      public const int kCryptoInitializationFailure = 10010;
      public const int kFileNotFound = 10011;

      /// <summary>
      /// Values greater than 20,000 and less than 30,000 are warnings.
      /// </summary>
      public const int kWarning = 20000;
      /// <summary>
      /// Warning codes must stay between 20001 and 29999. kValidationFailed is therefore a warning,
      /// not an error.
      /// </summary>
      public const int kClassAlreadyInitialized = 20001;
      public const int kValidationFailed = 20002;

      /// <summary>
      /// Values greater than 30,000 and less than 40,000 are informational.
      /// </summary>
      public const int kInformational = 30000;

      /// <summary>
      /// Values greater than 40,000 and less than 50,000 are debug.
      /// </summary>
      public const int kDebug = 40000;

      /// <summary>
      /// Invalid.
      /// </summary>
      public const int kInvalid = 50000;


      #region	Private and Protected Members
      /// <summary>
      /// Constructor which can not be called is present to prevent 
      /// instantiation of objects.
      /// </summary>
      protected NvExceptionCodes() {}
      #endregion // Constructors and Destructors
   }
}
