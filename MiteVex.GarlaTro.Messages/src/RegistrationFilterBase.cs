/*
 * Abstract base for registration filters that persist through PersistentBase and standard .NET
 * serialization. Each concrete filter reports its kind through GetTypeIndex. Configuration moves
 * in and out as a PelsaVelDict: GetConfig returns a dictionary holding the class schema revision
 * for subclasses to extend, and SetConfig does nothing here. The protected helpers let subclasses
 * read config values back: each looks a property up with FilterHelper.getProperty and converts it
 * only when it has the expected type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;


namespace MiteVex.GarlaTro.Messages {
	public abstract class RegistrationFilterBase : PersistentBase, ISerializable {
        
        #region public
        /// <summary>
        /// Type indexes of the filters: each is its filter's RegistrationFilterTags index.
        /// </summary>
        public const int kTypeWindowsDomain      = RegistrationFilterTags.kWindowsDomainIndex;
        public const int kTypeEDirectoryDomain   = RegistrationFilterTags.kEDirDomainIndex;
        public const int kTypeWindowsAdContext   = RegistrationFilterTags.kWindowsAdContextIndex;
        public const int kTypeEDirContext        = RegistrationFilterTags.kEDirContextIndex;
        public const int kTypeWindowsAdClass     = RegistrationFilterTags.kWindowsAdClassIndex;
        public const int kTypeEDirClass          = RegistrationFilterTags.kEDirClassIndex;
        public const int kTypeWindowsAdAttribute = RegistrationFilterTags.kWindowsAdAttributeIndex;
        public const int kTypeEDirAttribute      = RegistrationFilterTags.kEDirAttributeIndex;
        public const int kTypeWindowsAdObject    = RegistrationFilterTags.kWindowsAdObjectIndex;
        public const int kTypeEDirObject         = RegistrationFilterTags.kEDirObjectIndex;
        public const int kTypeWindowsPerpetrator = RegistrationFilterTags.kWindowsAdPerpetratorIndex;
        public const int kTypeEDirPerpetrator    = RegistrationFilterTags.kEDirPerpetratorIndex;
        public const int kTypeWindowsPath        = RegistrationFilterTags.kWindowsFsPathIndex;
        public const int kTypeNssPath            = RegistrationFilterTags.kNssFsPathIndex;
        public const int kTypeExchange           = RegistrationFilterTags.kExchangeMailboxIndex;
        public const int kTypeNetAppFiler        = RegistrationFilterTags.kNetAppFilerIndex;
        public const int kTypeNetAppEvent        = RegistrationFilterTags.kNetAppEventIndex;
        public const int kTypeNetAppPath         = RegistrationFilterTags.kNetAppFsPathIndex;
        public const int kTypeNetAppPerpetrator  = RegistrationFilterTags.kNetAppPerpetratorIndex;
        public const int kTypeSuccess            = RegistrationFilterTags.kSuccessIndex;
        public const int kTypeWorkstation        = RegistrationFilterTags.kWorkstationIndex;

		public RegistrationFilterBase() {}

        /// <summary>
        /// Copy constructor that hands the original to PersistentBase; this class adds no fields of
        /// its own to copy.
        /// </summary>
        public RegistrationFilterBase(
            RegistrationFilterBase    original
        ) : 
            base(
                (PersistentBase)original
            ) {
        }

        /// <summary>
        /// Abstract, so each concrete filter must supply the index that identifies its kind; the
        /// kType constants above list the indexes defined here.
        /// </summary>
        public abstract int GetTypeIndex();

        #region protected static
        protected static bool boolFromConfigProperty(
            PelsaVelDict properties, string propertyName
        ) {
            // Defaults to true, so a missing property or one holding another type reads as true.
            // For example, a stored string "false" is not a bool and still yields true; only a
            // stored bool false gives false.
            bool retVal = true;
            object val = FilterHelper.getProperty(properties, propertyName);

            if(
                (null != val) &&
                (val is bool)
            ) {
                retVal = (bool)val;
            }
            return retVal;
        }

        protected static ArrayList arrayListFromConfigProperty(
            PelsaVelDict properties, string propertyName
        ) {
            // Stays null when the property is missing or not a PelsaVelArray, so callers get null
            // rather than an empty list. The string and int helpers below follow the same rule.
            ArrayList retVal = null;
            object val = FilterHelper.getProperty(properties, propertyName);

            if(
                (null != val) &&
                (val is PelsaVelArray)
            ) {
                PelsaVelArray nmaVal = (PelsaVelArray)val;
                // Element conversion is left to PelsaVelArray.ToArrayList; this helper only checks
                // the outer type.
                retVal = PelsaVelArray.ToArrayList(nmaVal);
            }
            return retVal;
        }

        protected static StringCollection stringCollectionFromConfigProperty(
            PelsaVelDict properties, string propertyName
        ) {
            StringCollection retVal = null;
            object val = FilterHelper.getProperty(properties, propertyName);

            if(
                (null != val) &&
                (val is PelsaVelArray)
            ) {
                PelsaVelArray nmaVal = (PelsaVelArray)val;
                // Same lookup rule as the ArrayList helper, with PelsaVelArray.ToStringCollection
                // doing the element conversion.
                retVal = PelsaVelArray.ToStringCollection(nmaVal);
            }
            return retVal;
        }

        protected static List<int> listOfIntFromConfigProperty(
            PelsaVelDict properties, string propertyName
        ) {
            List<int> retVal = null;
            object val = FilterHelper.getProperty(properties, propertyName);

            if(
                (null != val) &&
                (val is PelsaVelArray)
            ) {
                PelsaVelArray nmaVal = (PelsaVelArray)val;
                // Same lookup rule again, with PelsaVelArray.ToIntList doing the element
                // conversion.
                retVal = PelsaVelArray.ToIntList(nmaVal);
            }
            return retVal;
        }
        #endregion

        public virtual PelsaVelDict GetConfig() {
            PelsaVelDict retVal = new PelsaVelDict();
            // Records the class schema revision under "_csv". An override that builds a fresh
            // dictionary instead of extending base.GetConfig() leaves this key out.
            retVal["_csv"] = ClassSchemaRevision;
            return retVal;
        }

        /// <summary>
        /// Empty in the base, so a config passed here, "_csv" included, is ignored unless a
        /// subclass overrides this method.
        /// </summary>
        public virtual void SetConfig(PelsaVelDict config) {}
        #endregion

        #region Serialization
		/// <summary>
		/// Serialization constructor that demands the SerializationFormatter permission;
		/// PersistentBase restores all state, since this class has none of its own.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected RegistrationFilterBase(
            SerializationInfo        info, StreamingContext context
        ) : 
            base(info, context) {}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(
            SerializationInfo info, StreamingContext context
        ) {
            // Writes only what PersistentBase writes. A subclass with its own fields must add them
            // itself and still call this.
            base.GetObjectData(info, context);
        }
        #endregion
    }
}
