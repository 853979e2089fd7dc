using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;


namespace MiteVex.GarlaTro.Messages {
	public abstract class RegistrationFilterBase : PersistentBase, ISerializable {
        
        #region public
		public RegistrationFilterBase() {}

        /// <summary>
        /// Copying is left entirely to PersistentBase.
        /// </summary>
        public RegistrationFilterBase(
            RegistrationFilterBase    original
        ) : 
            base(
                (PersistentBase)original
            ) {
        }

        public abstract int GetTypeIndex();

        #region protected static
        protected static bool boolFromConfigProperty(
            PelsaVelDict properties, string propertyName
        ) {
            // A missing flag, or a value that is not a bool, reads as true, so an absent setting
            // turns the feature on.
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
                retVal = PelsaVelArray.ToIntList(nmaVal);
            }
            return retVal;
        }
        #endregion

        public virtual PelsaVelDict GetConfig() {
            PelsaVelDict retVal = new PelsaVelDict();
            // Every config carries the schema revision under "_csv". Overrides should build on
            // base.GetConfig() so the stamp is kept.
            retVal["_csv"] = ClassSchemaRevision;
            return retVal;
        }

        public virtual void SetConfig(PelsaVelDict config) {}
        #endregion

        #region Serialization
		/// <summary>
		/// The formatter calls this constructor when deserializing; it restores only the base
		/// state.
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
            // This class adds no fields, so the base state is all that gets written.
            base.GetObjectData(info, context);
        }
        #endregion
    }
}
