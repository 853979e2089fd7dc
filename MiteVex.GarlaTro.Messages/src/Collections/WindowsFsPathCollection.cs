using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using MiteVex.Common.Util;


namespace MiteVex.GarlaTro.Messages.Collections
{
    /// <summary>
    /// Holds WindowsFsPathCollection's
    /// </summary>
    [Serializable]
    public class WindowsFsPathCollection : BaseCollection
    {
        // the private variables
        private List<WindowsFsPathEntry> members;

        /// <summary>
        /// Construct, overriding to set the collectionType.
        /// </summary>
        public WindowsFsPathCollection()
        {
            // This tags the instance with its collection kind. members stays null until Members is
            // read.
            this.CollectionType = RegistrationFilterTags.kWindowsFsPathIndex;
        }

        /// <summary>
        /// Construct, explicitly replicating the supplied object.
        /// </summary>
        /// <param name="original">The object to copy from.</param>
        public WindowsFsPathCollection(WindowsFsPathCollection original) 
            : base(original)
        {
            // Each entry is copied through WindowsFsPathEntry's copy constructor, so the copy
            // shares no entry objects with the original. The capacity is preset to the source
            // count. A null list in the original stays null.
            if (original.members != null)
            {
                this.members = new List<WindowsFsPathEntry>(original.members.Count);
                foreach (WindowsFsPathEntry path in original.members)
                {
                    this.members.Add(new WindowsFsPathEntry(path));
                }
            }
        }
        /// <summary>
        /// Class schema version (for serialization support).
        /// </summary>
        public override int ClassSchemaRevision
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets or sets the FsPathCollection combined with each path's Recursive and ExcludeFilterId from the WindowsFsPathEntry
        /// </summary>
        public List<WindowsFsPathEntry> Members
        {
            // The getter never returns null, and GetConfig and SetConfig both rely on that. Only
            // assigning a different reference calls SetDirty.
            get
            {
                if (this.members == null)
                {
                    this.members = new List<WindowsFsPathEntry>();
                }
                return this.members;
            }
            set
            {
                if (this.members != value)
                {
                    this.members = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Null entries are skipped, so the array can hold fewer items than the list. For example,
        /// a list of 3 with one null gives 2 raw entries.
        /// </summary>
        private PelsaVelArray getList(List<WindowsFsPathEntry> source)
        {
            PelsaVelArray arrayRawList = new PelsaVelArray(source.Count);
            foreach (WindowsFsPathEntry entry in source)
            {
                if (entry != null)
                {
                    arrayRawList.Add(entry.GetConfig());
                }
            }

            return arrayRawList;
        }

        /// <summary>
        /// This clears and refills the given list in place. The list object stays the same, so
        /// SetDirty is not called. Every raw item must be an PelsaVelDict, or the foreach cast
        /// throws.
        /// </summary>
        private void setList(List<WindowsFsPathEntry> destination, PelsaVelArray source)
        {
            destination.Clear();
            WindowsFsPathEntry entry;
            foreach (PelsaVelDict rawEntry in source)
            {
                entry = new WindowsFsPathEntry(rawEntry);

                destination.Add(entry);
            }
        }

        /// <summary>
        /// Return raw message containing the values of this object.
        /// </summary>
        public override PelsaVel GetConfig()
        {
            PelsaVel rawConfig = new PelsaVel();
            PelsaVelDict msg = rawConfig.Data;
            msg[kMembersKey] = this.getList(this.Members);
            return rawConfig;
        }

        /// <summary>
        /// Use the supplied raw message to set the values of this object.
        /// </summary>
        /// <param name="rawConfig">The raw message from which to set.</param>
        public override void SetConfig(PelsaVel rawConfig)
        {
            PelsaVelDict msg = rawConfig.Data;
            // Going through Members guarantees a non-null list to refill.
            this.setList(this.Members, (PelsaVelArray)msg[kMembersKey]);
        }

        /// <summary>
        /// Virtual member which returns the number of members in collection.
        /// </summary>
        public override int Count()
        {
            // This reads the field, not the property, so it counts only an existing list.
            return members == null ? 0 : members.Count;
        }

        /// <summary>
        /// Replicate the entire object.
        /// </summary>
        /// <returns>A deep copy of the original object.</returns>
        public override BaseCollection Clone()
        {
            object obj = base.MemberwiseClone();
            List<WindowsFsPathEntry> fspTList = new List<WindowsFsPathEntry>();
            if (this.members != null)
            {
                foreach (WindowsFsPathEntry to in this.members)
                {
                    fspTList.Add(new WindowsFsPathEntry(to));
                }
            }

            ((WindowsFsPathCollection)obj).members = fspTList;

            return (BaseCollection)obj;
        }

        #region Serialization Support
        /// <summary>
        /// A "special" constructor used only to deserialize this class out of a binary stream.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The streaming context.</param>
        // ReSharper disable UnusedParameter.Local
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected WindowsFsPathCollection(SerializationInfo info, StreamingContext context)
            // ReSharper restore UnusedParameter.Local
            : base(info, context)
        {
            // The key must match the one written in GetObjectData.
            this.members = (List<WindowsFsPathEntry>)info.GetValue(kMembersKey, typeof(List<WindowsFsPathEntry>));
        }

        /// <summary>
        /// Called during serialization of this class out to a binary stream.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(kMembersKey, this.members);
        }
        #endregion // end Serialization Support
    }
}
