using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// The set is keyed by policy Guid in Add, and each value is an EffRightsConfig.
	/// </summary>
	[Serializable ]
	public class EffRightsConfigSet: MessageBase, ISerializable
    {
		private Hashtable configs;
		/// <summary>
		/// A revision of -1 marks a set that has never been given a revision.
		/// </summary>
		private long revision = -1;

		public EffRightsConfigSet()
		{
		}

        public EffRightsConfigSet(EffRightsConfigSet original)
            : base(original)
		{
			// A null configs in the original stays null in the copy. Each entry is deep-copied, but the
			// keys are shared.
			if(original.configs != null)
			{
				configs = new Hashtable(original.configs.Count);
				foreach(DictionaryEntry de in original.configs)
				{
					configs.Add(de.Key, new EffRightsConfig( (EffRightsConfig)de.Value) );
				}
			}

			revision = original.revision;
		}

        #region public properties
        public override int ClassSchemaRevision
        {
            get { return 1; }
        }
        public Hashtable Configs
		{
			get
			{
			           // Only this getter creates the table. Until it runs, the indexer and
			           // Remove do nothing because configs is null.
			           if (configs == null)
				{
					configs = new System.Collections.Hashtable();
				}

				return configs;
			}

			set
			{
				configs = value;
			}
		}

		public long Revision
		{
			get
			{
				return revision;
			}

			set
			{
				revision = value;
			}
		}

		public int Count
		{
			get
			{
				int count  = 0;
				if(configs != null)
				{
					count =  configs.Count;
				}
			// Returns 0 when no table exists yet, without creating one.
			return count;
			
			}
		}
		#endregion

		#region indexers
		public object this[object key]
		{
			get
			{
				object retVal = null;
				if(configs != null )
				{
					retVal = configs[key];
				}

				return retVal;
			}

			set
			{
				if(configs != null)
				{
					// Writes are dropped silently while configs is null.
					configs[key] = value;
				}
			}
		}
		#endregion

		#region public methods
		public void Add(Guid policyIdGuid, EffRightsConfig effRightsConfig)
		{
			// Hashtable.Add throws if the same policy Guid is added twice.
			Configs.Add(policyIdGuid, effRightsConfig);
		}

		public bool ContainsKey(object key)
		{
			bool containsKey = false;
			if(configs != null)
			{
				containsKey = configs.ContainsKey(key);
			}
			
			return containsKey;
		}

		public void Remove(object key)
		{
			if(configs != null)
			{
				configs.Remove(key);
			}
		}
		#endregion


        #region ISerializable

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        /// <param name="info">Serialized data.</param>
        /// <param name="context">Streaming context</param>
        /// <exception cref="SerializationException"></exception>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected EffRightsConfigSet(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            configs = (Hashtable)info.GetValue("configs", typeof(Hashtable));
            revision = info.GetInt64("revision");
        }

        // ISerializable override
        /// <summary>
        /// Serialize the fields of this class.
        /// </summary>
        /// <param name="info">SerializationInfo object to add fields in.</param>
        /// <param name="context">StreamingContext</param>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // The Hashtable and its EffRightsConfig values are serialized as is, so those values
            // must be serializable too.
            info.AddValue("configs", configs);
            info.AddValue("revision", revision);
        }

        #endregion
    }// class
}// namespace
