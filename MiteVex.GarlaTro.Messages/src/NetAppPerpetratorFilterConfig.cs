using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;
using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages
{
    /// <summary>
    /// Filter for NetAppPerpetrator
    /// </summary>
    [Serializable]
    public class NetAppPerpetratorFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig
    {
        // Private variables
        private List<Perpetrator> includeList;
        /// <summary>
        /// Either list may be null until its property is read or SetConfig runs.
        /// </summary>
        private List<Perpetrator> excludeList;

        /// <summary>
        /// The filter uses collection ids here; the exclude list takes precedence over the include
        /// list.
        /// </summary>
        private List<int> includeCollections;
        private List<int> excludeCollections;
        
        /// <summary>
        /// Construct an uninitalized object.
        /// </summary>
        public NetAppPerpetratorFilterConfig()
        {
        }

        /// <summary>
        /// Construct, explicitly replicating the supplied object.
        /// </summary>
        /// <param name="original">The NetAppPerpetratorFilterConfig object to copy from.</param>
        public NetAppPerpetratorFilterConfig(NetAppPerpetratorFilterConfig original)
            : base(original)
        {
            // The copy gets new lists through FilterHelper, so editing the copy's lists leaves the
            // original's untouched.
            includeList = FilterHelper.clonePerpetratorList(original.includeList);
            excludeList = FilterHelper.clonePerpetratorList(original.excludeList);
            includeCollections = ListOfInt.Clone(original.includeCollections);
            excludeCollections = ListOfInt.Clone(original.excludeCollections);
        }

        /// <summary>
        /// Class schema version (for serialization support).
        /// </summary>
        public override int ClassSchemaRevision
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets or sets the list of perpetrator to include
        /// </summary>
        public List<Perpetrator> IncludeList
        {
            // The getter never returns null; the first read creates an empty list. Only assigning
            // a different reference calls SetDirty, and in-place edits do not.
            get
            {
                if (this.includeList == null)
                {
                    this.includeList = new List<Perpetrator>();
                }
                return this.includeList;
            }
            set
            {
                if (this.includeList != value)
                {
                    this.includeList = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of perpetrators to exclude
        /// </summary>
        public List<Perpetrator> ExcludeList
        {
            get
            {
                if (this.excludeList == null)
                {
                    this.excludeList = new List<Perpetrator>();
                }
                return this.excludeList;
            }
            set
            {
                if (this.excludeList != value)
                {
                    this.excludeList = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of collections this filter is to include.
        /// </summary>
        public List<int> IncludeCollections
        {
            // The getter is lazy in the same way as the perpetrator lists and never returns null.
            get
            {
                if (this.includeCollections == null)
                {
                    this.includeCollections = new List<int>();
                }
                return this.includeCollections;
            }
            set
            {
                if (this.includeCollections != value)
                {
                    this.includeCollections = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Gets or sets a list collections this filter is to exclude. Used to override the include.
        /// </summary>
        public List<int> ExcludeCollections
        {
            get
            {
                if (this.excludeCollections == null)
                {
                    this.excludeCollections = new List<int>();
                }
                return this.excludeCollections;
            }
            set
            {
                if (this.excludeCollections != value)
                {
                    this.excludeCollections = value;
                    SetDirty();
                }
            }
        }
        /// <summary>
        /// Return raw message containing the values of this object.
        /// </summary>
        public override PelsaVelDict GetConfig()
        {
            // The base class writes the shared keys first. The fields are passed directly, so a
            // list that was never read goes to the helpers as null.
            PelsaVelDict config = base.GetConfig();

            // Perpetrators are converted through FilterHelper rather than PelsaVelArray, and
            // setPerpetratorList must read back the same key names.
            config["includeList"] = FilterHelper.getPerpetratorList(this.includeList);
            config["excludeList"] = FilterHelper.getPerpetratorList(this.excludeList);

            config["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
            config["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
            return config;
        }

        /// <summary>
        /// Use the supplied raw message to set the values of this object.
        /// </summary>
        public override void SetConfig(PelsaVelDict config)
        {
            // The base class loads first. Each list is then assigned through its property, so a
            // new reference marks the object dirty.
            base.SetConfig(config);
            IncludeList = FilterHelper.setPerpetratorList(config, "includeList");
            ExcludeList = FilterHelper.setPerpetratorList(config, "excludeList");
            IncludeCollections = listOfIntFromConfigProperty(config, "includeCollections");
            ExcludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");
        }

        /// <summary>
        /// Gets the type of this filter
        /// </summary>
        public override int GetTypeIndex()
        {
            // Receivers tell filter kinds apart by this index.
            return RegistrationFilterTags.kNetAppPerpetratorIndex;
        }

        #region Serialization Support
        /// <summary>
        /// A "special" constructor used only to deserialize this class out of a binary stream.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected NetAppPerpetratorFilterConfig(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The keys must match those written in GetObjectData. A stream missing any of them
            // makes GetValue throw.
            includeList = (List<Perpetrator>)info.GetValue("includeList", typeof(List<Perpetrator>));
            excludeList = (List<Perpetrator>)info.GetValue("excludeList", typeof(List<Perpetrator>));
            this.includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
            this.excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
        }

        /// <summary>
        /// Called during serialization of this class out to a binary stream.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("includeList", this.includeList);
            info.AddValue("excludeList", this.excludeList);
            info.AddValue("includeCollections", this.includeCollections);
            info.AddValue("excludeCollections", this.excludeCollections);

        }

        #endregion // end Serialization Support

        /// <summary>
        /// This explicit interface member only forwards to the base property.
        /// </summary>
        PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
        {
            get { return base.PersistenceStatus; }
            set { base.PersistenceStatus = value; }
        }
    }
}
