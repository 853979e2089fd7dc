using System;
using System.Collections;
using System.Runtime.Serialization;

namespace MiteVex.Common.Exceptions {
   /// <summary>
   /// Summary description for NvValidationException.
   /// </summary>
   [Serializable()]
   public class NvValidationException : NvException, ISerializable {
      #region	Private and Protected Members
      private const string kExceptionMessage = "validation failed";

      /// <summary>
      /// invalidFields
      /// </summary>
      private ArrayList invalidFields;

      #endregion // Private and Protected Members

      #region	Constructors and Destructors
      /// <summary>
      /// Constructor.
      /// </summary>
      public NvValidationException() : base(kExceptionMessage, NvExceptionCodes.kValidationFailed) {
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      public NvValidationException(Exception innerException) : base(kExceptionMessage, innerException, NvExceptionCodes.kValidationFailed) {
      }

      /// <summary>
      /// Serialization constructor
      /// </summary>
      protected NvValidationException(SerializationInfo info, StreamingContext context) : base(info, context) {
         // This can be null when no field was registered before serialization. The InvalidFields
         // property creates the list on first use.
         this.invalidFields = (ArrayList)info.GetValue("invalidFields", typeof(ArrayList));
      }

      /// <summary>
      /// Serialize
      /// </summary>
      public override void GetObjectData(SerializationInfo info, StreamingContext context) {
         base.GetObjectData(info, context);
         // If nothing was registered, this stores null. The list is created lazily, not by the
         // constructors.
         info.AddValue("invalidFields", this.invalidFields);
      }
      #endregion // Constructors and Destructors

      #region	Public and Internal Methods
      /// <summary>
      /// InvalidFields
      /// </summary>
      private ArrayList InvalidFields {
         get {
            // The list is created lazily, so an exception with no registered errors carries no
            // list. Every Add goes through here so it never meets a null list.
            if (this.invalidFields == null) {
               this.invalidFields = new ArrayList();
            }
            return this.invalidFields;
         }
      }

      /// <summary>
      /// Adds an error to the error list along with the validation check type.
      /// </summary>
      /// <param name="fieldName">The name of the field causing the validation problem.</param>
      /// <param name="validationError">The validation check that caused the error.</param>
      public void RegisterValidationError(string fieldName, string validationError) {
         FieldValidationError validationExp = new FieldValidationError(fieldName, validationError);
         // Entries keep their registration order. Nothing stops the same field and error from
         // being added more than once.
         InvalidFields.Add(validationExp);
      }

      /// <summary>
      /// Adds an error to the error list along with the validation check type and a code to represent the field name, since 
      /// an entity may have many fields of the same type.
      /// </summary>
      /// <param name="fieldName">The name of the field causing the validation problem.</param>
      /// <param name="validationError">The validation check that caused the error.</param>
      /// <param name="fieldCode">Unique code to identify the field causing the error if necessary, when there different fields with the same name.</param>
      public void RegisterValidationError(string fieldName, string validationError, int fieldCode) {
         // fieldCode tells apart fields that share a name. Nothing here checks that it is unique.
         FieldValidationError validationExp = new FieldValidationError(fieldName, validationError, fieldCode);
         InvalidFields.Add(validationExp);
      }
      #endregion // Methods
   }

   /// <summary>
   /// FieldValidationError
   /// </summary>
   [Serializable()]
   public class FieldValidationError {
      /// <summary>
      /// These fields are serialized together with the enclosing exception's list. Every field type
      /// must stay serializable for the exception to round-trip.
      /// </summary>
      private string fieldName = string.Empty;
      private string validationError = string.Empty;
      /// <summary>
      /// The value stays -1 when the two-argument constructor is used, meaning no field code was
      /// given.
      /// </summary>
      private int fieldCode = -1;

      /// <summary>
      /// Constructor.
      /// </summary>
      private FieldValidationError() {}

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="fieldName">The name of the field causing the validation problem.</param>
      /// <param name="validationError">The validation check that caused the error.</param>
      public FieldValidationError(string fieldName, string validationError) {
         this.fieldName = fieldName;
         this.validationError = validationError;
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="fieldName">The name of the field causing the validation problem.</param>
      /// <param name="validationError">The validation check that caused the error.</param>
      /// <param name="fieldCode">Unique code to identify the field causing the error if necessary, when there different fields with the same name.</param>
      public FieldValidationError(string fieldName, string validationError, int fieldCode) {
         this.fieldName = fieldName;
         this.validationError = validationError;
         this.fieldCode = fieldCode;
      }
   }
}
