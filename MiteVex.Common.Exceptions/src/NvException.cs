/*
 * Base exception that pairs a message with an integer code, supplied by each public constructor.
 * The code round-trips through runtime serialization under the key "code", written in
 * GetObjectData and read back by the serialization constructor. Severity derives a level from
 * whichever band of 10,000 the code falls in.
 */
using System;
using System.Runtime.Serialization;

namespace MiteVex.Common.Exceptions {
   /// <summary>
   /// Summary description for NvException.
   /// </summary>
   [Serializable()]
   public class NvException : ApplicationException, ISerializable {

      #region	Private and Protected Members
      /// <summary>
      /// Default constructor for derived classes.
      /// </summary>
      protected NvException() {}

      /// <summary>
      /// The exception code.
      /// </summary>
      protected int code = -1;
      #endregion // Private and Protected Members

      #region	Constructors and Destructors
      /// <summary>
      /// constructor
      /// </summary>
      public NvException(string message, int code) : base(message) {
         this.code = code;
      }

        /// <summary>
      /// constructor
      /// </summary>
      public NvException(string message, Exception innerException, int code) : base(message, innerException) {
         this.code = code;
      }

      /// <summary>
      /// Serialization constructor
      /// </summary>
      protected NvException(SerializationInfo info, StreamingContext context) : base(info, context) {
         // Reads the key GetObjectData writes, so both sides must keep the same name.
         this.code = info.GetInt32("code");
      }

      /// <summary>
      /// Serialize
      /// </summary>
      public override void GetObjectData(SerializationInfo info, StreamingContext context) {
         base.GetObjectData(info, context);
         info.AddValue("code", this.code);
      }

      #endregion // Constructors and Destructors

      #region	Public and Internal Methods
      /// <summary>
      /// The exception code.
      /// </summary>
      public int Code {
         // Holds -1 when the object was built through the protected parameterless constructor,
         // since only the field initializer sets it then.
         get { return this.code; }
      }


      /// <summary>
      /// ExceptionSeverity
      /// </summary>
      public NvExceptionSeverity Severity {
         get {
            NvExceptionSeverity severity = NvExceptionSeverity.kInvalid;

            // The bounds are exclusive, so band edges such as 0, 10000 or 50000, and the default
            // -1, fall through to kInvalid; for example kNvArgument (10002) lands in the next
            // branch as kError.
            if (0 < code  &&  code < 10000) {
               severity = NvExceptionSeverity.kFatal;
            }
            else if (10000 < code  &&  code < 20000) {
               severity = NvExceptionSeverity.kError;
            }
            else if (20000 < code  &&  code < 30000) {
               severity = NvExceptionSeverity.kWarning;
            }
            else if (30000 < code  &&  code < 40000) {
               severity = NvExceptionSeverity.kInformational;
            }
            else if (40000 < code  &&  code < 50000) {
               // Codes from 40001 to 49999 are debug; kInvalid (50000) and above match no branch.
               severity = NvExceptionSeverity.kDebug;
            }

            return severity;
         }
      }
      #endregion // Methods
   }
}
