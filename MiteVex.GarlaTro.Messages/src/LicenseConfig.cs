using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using log4net;
using MiteVex.Common.Util;
using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages {
    /// <summary>
    /// Message object that defines a License
    /// </summary>
    /// <remarks>
    /// This class inherits from <c>MessageBase</c> and <c>ISerializable</c>.
    /// </remarks>
    [Serializable]
    public class LicenseConfig : MessageBase {
        /// <summary>
        /// The logger is declared but not used anywhere in this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(LicenseConfig));
        /// <summary>
        /// The validity flag is stored alongside the license and serialized with it. Nothing here
        /// checks the signature to set it.
        /// </summary>
        private bool bIsLicenseValid;

        /// <summary>
        /// The defaults are an empty Guid, DateTime.MinValue and empty strings, so a new instance
        /// holds no license data.
        /// </summary>
        private System.Guid licenseIdGuid = System.Guid.Empty;
        private System.DateTime createDate = System.DateTime.MinValue;
        private String companyName = String.Empty;
        private String productName = String.Empty;
        private System.DateTime expirationDate = System.DateTime.MinValue;
        private String licenseBlock = String.Empty;
        private String signature = String.Empty;

        /// <summary>
        /// Constructs a class default values
        /// </summary>
        public LicenseConfig() {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <remarks>
        /// Copy constructor simply calls the <c>MessageBase</c> copy constructor
        /// </remarks>
        /// <param name="original">The License message to copy</param>
        public LicenseConfig(LicenseConfig original)
            : base(original) {
            // Values are copied through the properties. The strings and DateTimes are immutable
            // and the Guid is a value type, so the copy shares nothing that can change.
            LicenseIdGuid = original.LicenseIdGuid;
            CreateDate = original.CreateDate;
            CompanyName = original.CompanyName;
            ProductName = original.ProductName;
            ExpirationDate = original.ExpirationDate;
            LicenseBlock = original.LicenseBlock;
            Signature = original.Signature;
            IsLicenseValid = original.IsLicenseValid;
        }

        /// <summary>
        /// Gets the version number for this class.
        /// </summary>
        /// <remarks>
        /// Revision number of this class.
        /// </remarks>
        public override int ClassSchemaRevision {
            get { return 1; }
        }

        /// <summary>
        /// license Id Guid
        /// </summary>
        public System.Guid LicenseIdGuid {
            get { return licenseIdGuid; }
            // Unlike the filter configs, these setters do not call SetDirty, so a change is not
            // reported as dirty.
            set { if (licenseIdGuid != value) licenseIdGuid = value; }
        }
        /// <summary>
        /// Name of the company
        /// </summary>
        public String CompanyName {
            get { return companyName; }
            set { if (companyName != value) companyName = value; }
        }
        /// <summary>
        /// Date when the license is created.
        /// </summary>
        public System.DateTime CreateDate {
            get { return createDate; }
            set { if (!createDate.Equals(value)) createDate = value; }
        }
        /// <summary>
        /// Product name associated with the license
        /// </summary>
        public String ProductName {
            get { return productName; }
            set { if (productName != value) productName = value; }
        }
        /// <summary>
        /// Date when the license is expired if the license is trial version.
        /// </summary>
        public DateTime ExpirationDate {
            get { return expirationDate; }
            set { if (!expirationDate.Equals(value)) expirationDate = value; }
        }
        /// <summary>
        /// License information that is encrypted.
        /// </summary>
        public String LicenseBlock {
            get { return licenseBlock; }
            set { if (licenseBlock != value) licenseBlock = value; }
        }
        /// <summary>
        /// Signature of the license information.
        /// </summary>
        public String Signature {
            get { return signature; }
            set { if (signature != value) signature = value; }
        }
        /// <summary>
        /// Indicates if the current license is valid or not.
        /// </summary>
        public bool IsLicenseValid {
            // This flag is not part of the signed data described above. It is a plain stored
            // value.
            get {
                return bIsLicenseValid;
            }
            set {
                bIsLicenseValid = value;
            }
        }

        #region ISerializable

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">Serialized data.</param>
        /// <param name="context">Streaming context</param>
        /// <exception cref="SerializationException"></exception>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected LicenseConfig(SerializationInfo info, StreamingContext context)
            : base(info, context) {
            // The Guid is read with GetValue and a cast because SerializationInfo has no typed
            // getter for it.
            licenseIdGuid = (System.Guid)info.GetValue("licenseIdGuid", typeof(System.Guid));
            createDate = info.GetDateTime("createDate");
            companyName = info.GetString("companyName");
            productName = info.GetString("productName");
            expirationDate = info.GetDateTime("expirationDate");
            licenseBlock = info.GetString("licenseBlock");
            signature = info.GetString("signature");
            // The key "isLicenseValid" differs from the field name. It must match the string
            // written in GetObjectData.
            bIsLicenseValid = info.GetBoolean("isLicenseValid");
        }

        // ISerializable override
        /// <summary>
        /// Serialize the fields of this class.
        /// </summary>
        /// <param name="info">SerializationInfo object to add fields in.</param>
        /// <param name="context">StreamingContext</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);

            info.AddValue("licenseIdGuid", licenseIdGuid);
            info.AddValue("createDate", createDate);
            info.AddValue("companyName", companyName);
            info.AddValue("productName", productName);
            info.AddValue("expirationDate", expirationDate);
            info.AddValue("licenseBlock", licenseBlock);
            info.AddValue("signature", signature);
            info.AddValue("isLicenseValid", bIsLicenseValid);
        }

        #endregion		// ISerializable
    } // End public class LicenseConfig
}
