using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using MiteVex.GarlaTro.Messages.Enumerations;
using MiteVex.Common.Exceptions;
using MiteVex.Common.Util;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Summary description for Setting.
	/// </summary>
	[Serializable]
	public class Setting : PersistentBase
	{	
		#region constants
		/// <summary>
		/// Default for dateTimeValue, used in place of a null date.
		/// </summary>
		public static readonly DateTime kDefaultDateTime  = new DateTime(1900, 1, 1);
		#endregion constants

		#region private Fields

		private string			settingName = string.Empty;
		private SettingType		type;
		/// <summary>
		/// Plain text, persisted as written.
		/// </summary>
		private string			stringValue = string.Empty; // a string that does not need encryption, e.g. a sender.
		/// <summary>
		/// Holds ciphertext only. Use EncryptedStringValue for clear text, RawEncryptedValue for
		/// the stored text.
		/// </summary>
		private string			encryptedStringValue = string.Empty; // any string that needs encryption, e.g. a password or session token.
		/// <summary>
		/// Names the key for both Encrypt and Decrypt, so it must be set before
		/// EncryptedStringValue is assigned or read.
		/// </summary>
		private int				keyId;
		private long		    longValue;
		private decimal			decimalValue;
		private DateTime		dateTimeValue = kDefaultDateTime;

		#endregion Private Fields

		#region construction


		/// <summary>
		/// Default constructor.
		/// </summary>
		public Setting() : base()
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="original"></param>
		public Setting(Setting original) : base(original)
		{
			this.type					= original.type;
			this.settingName			= original.settingName;
			this.stringValue			= original.stringValue;
			// Ciphertext and key id are copied together, so the copy decrypts to the same text.
			this.encryptedStringValue   = original.encryptedStringValue;
			this.keyId					= original.keyId;
			this.longValue				= original.longValue;
			this.decimalValue			= original.decimalValue;
			this.dateTimeValue			= original.dateTimeValue;
		}


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="status">Persistence status.</param>
		public Setting (MiteVex.Common.Messages.Enumerations.PersistenceStatus status) : base(status)
		{
		}	

		#endregion Construction

		#region schema version management
		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		#endregion schema version management

		#region public properties
		public SettingType Type
		{
			get { return type; }
			set
			{
				if(this.type != value)
				{
					this.type = value;
					this.SetDirty();
				}
			}
		}

		public string SettingName
		{
			get { return settingName; }
			set
			{
				if(this.settingName != value)
				{
					this.settingName = value;
					this.SetDirty();
				}
			}
		}


		public string StringValue
		{
			get { return this.stringValue; }
			set
			{
				if (this.stringValue != value)
				{
					this.stringValue = value;
					this.SetDirty();
                   
				}
			}
		}

		/// <summary>
		/// This methods provides the data stored in encryptedStringValue in an un-encrypted 
		/// form. The protected data is stored in a database and therefore persistent.
		/// </summary>
		public string EncryptedStringValue
		{
			get { 
				string data = string.Empty;
				// An empty or null stored value reads back as an empty string, with no decryption
				// attempted.
				if (StringUtil.IsNullOrEmpty(encryptedStringValue) == false)
				{
					// Decrypts with the current KeyId. Changing KeyId after storing a value makes
					// this use a key other than the one that encrypted it.
					data = AesCrypto.Decrypt(this.KeyId, this.encryptedStringValue);
				}
				
				return data; 
			}
			set 
			{
				string data = value;
				if (data == null)
				{
					// Null is stored as the encryption of an empty string.
					data = String.Empty;
				}
				string encData = AesCrypto.Encrypt(this.KeyId, data); 
				// Dirty is set only when the new ciphertext differs from the stored one.
				if (this.encryptedStringValue != encData)
				{
					this.encryptedStringValue = encData;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// This in an access method for the encrypted value text itself. It is not useful for
		/// anything outside PelsaVels, but it was needed by the interface generator to 
		/// persist this object. You should not use it to retrieve or change the encrypted data;
		/// it is public only to satisfy the requirements of Xml Serialization.
		/// </summary>
		/// <remarks> To be sure to get or write the proper, unencrypted value, use the 
		/// EncryptedStringValue property. </remarks>
		public string RawEncryptedValue
		{
			get 
			{ 
				return this.encryptedStringValue; 
			}
			set 
			{
				// Stores the text without encryption, so the value must already be ciphertext made
				// with KeyId.
				if (this.encryptedStringValue != value)
				{

					this.encryptedStringValue = value;
					this.SetDirty();
				}
			}
		}

		/// <summary>
		/// This parameter indicates which key was used to encrypt the encrypted value.
		/// It is public only to satisfy the requirements of Xml Serialization.
		/// </summary>
		public int KeyId
		{
			get { return keyId; }
			// KeyId does not call SetDirty, unlike the
			// other setters.
			set { keyId = value; }
		}

		public long LongValue
		{
			get { return longValue; }
			set
			{
				if (this.longValue != value)
				{
					this.longValue = value;
					this.SetDirty();
				}
			}
		}

		public decimal DecimalValue
		{
			get { return decimalValue; }
			set
			{
				if (this.decimalValue != value)
				{
					this.decimalValue = value;
					this.SetDirty();
				}
			}
		}

		public DateTime DateTimeValue
		{
			get { return dateTimeValue; }
			set
			{
				if (this.dateTimeValue != value)
				{
					this.dateTimeValue = value;
					this.SetDirty();
				}
			}
		}
		#endregion public properties

		#region validation
  		protected override void innerValidate(ref NvValidationException validationException)
		{
			base.innerValidate (ref validationException);
			// Every setting needs a name; the other values may stay at their defaults.
			if (settingName == null || settingName.Length == 0)
			{
				// The exception is created only on the first error, so base errors and this one
				// end up in the same instance.
				if (validationException == null)
				{
					validationException = new NvValidationException();
				}
				validationException.RegisterValidationError("settingName", "settingName is not set");
			}
		}
		#endregion validation

		#region deserialization
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected Setting(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			type						= (SettingType)info.GetValue("type", typeof(SettingType));
			settingName					= info.GetString("settingName");
			stringValue					= info.GetString("stringValue");
			// Ciphertext is stored as is and decrypted only through the property, so serialized
			// data never holds the clear text.
			encryptedStringValue		= info.GetString("encryptedStringValue");
			keyId						= info.GetInt32("keyId");
			longValue					= info.GetInt64("longValue");
			decimalValue				= info.GetDecimal("decimalValue");
			dateTimeValue				= info.GetDateTime("dateTimeValue");
		}

		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);// Serialize base-class fields

			// Serialize fields declared at this level.
			info.AddValue("type", type);
			info.AddValue("settingName", settingName);
			info.AddValue("stringValue", stringValue);
			info.AddValue("encryptedStringValue", encryptedStringValue);
			info.AddValue("keyId", keyId);
			info.AddValue("longValue", longValue);
			info.AddValue("decimalValue", decimalValue);
			info.AddValue("dateTimeValue", dateTimeValue);
		}
		#endregion Deserialization
	}
}
