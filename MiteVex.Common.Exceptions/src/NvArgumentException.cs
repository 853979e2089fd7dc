namespace MiteVex.Common.Exceptions {

   using System;
   using System.Runtime.Serialization;

   /// <summary>
   /// Exception raised for an invalid argument.
   /// </summary>
   [Serializable()]
   public class NvArgumentException : NvException, ISerializable {

      #region	Private and Protected Members
      /// <summary>
      /// Protected constructor cannot be called by non derived classes.
      /// </summary>
      protected NvArgumentException() {}
      #endregion // Private and Protected Members

      #region	Constructors and Destructors
      /// <summary>
      /// Constructor.
      /// </summary>
      public NvArgumentException(string message) : base(message, NvExceptionCodes.kNvArgument) { }

      /// <summary>
      /// Constructor.
      /// </summary>
      public NvArgumentException(string message, Exception innerException) : base(message, innerException, NvExceptionCodes.kNvArgument) { }
      #endregion // Constructors and Destructors
   }
}
