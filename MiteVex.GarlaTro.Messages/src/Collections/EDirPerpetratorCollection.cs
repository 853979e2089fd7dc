using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections.Generic;

using log4net;

using MiteVex.Common.Messages;
using MiteVex.GarlaTro.Messages;

namespace MiteVex.GarlaTro.Messages.Collections
{
	/// <summary>
	/// Summary description for PerpetratorFilterCollection.
	/// </summary>
	[Serializable]
	public class EDirPerpetratorCollection : BaseCollection
	{
		public EDirPerpetratorCollection()
		{
			// The collection type tags the wire form so the right collection class can be chosen
			// when rebuilding.
			this.CollectionType = RegistrationFilterTags.kEDirPerpetratorIndex;
			this.members = new List<Perpetrator>();
		}

        public EDirPerpetratorCollection(EDirPerpetratorCollection original) 
            : base(original)
        {
            this.members = FilterHelper.clonePerpetratorList(original.members);
        }

		public override int ClassSchemaRevision
		{
			get	{ return 1;	}
		}
        private List<Perpetrator> members;
		/// <summary>
		/// A property representing a collection.
		/// </summary>
		public List<Perpetrator> Members
		{
			get  { return members ?? (members = new List<Perpetrator>()); }
			set
			{
				if (members != value)
				{
					members = value;
					SetDirty ();
				}
			}
		}

		private PelsaVelArray getList(List<Perpetrator> source)
		{
			PelsaVelArray nv = new PelsaVelArray(source.Count);
			foreach(Perpetrator item in source)
			{
				// Null members are skipped, so the array can hold fewer entries than the list's
				// count.
				if (item != null) nv.Add(item.GetConfig());
			}
			return nv;
		}

		private void setList(List<Perpetrator> destination, PelsaVelArray source)
		{
			destination.Clear();
			Perpetrator snapMemberItem;
			// Every array element must be a dictionary, or the foreach cast throws.
			foreach(PelsaVelDict dict in source)
			{
				snapMemberItem = new Perpetrator(dict);
				destination.Add(snapMemberItem);
			}
		}

		#region serialization
		/// <summary>
		/// Serialized data into a form that can be sent over the wire.
		/// </summary>
		/// <returns>PelsaVel</returns>
		public override PelsaVel GetConfig ()
		{	
			PelsaVel msg = new PelsaVel();
			PelsaVelDict dict = msg.Data;				
			// members is read directly; if it was set to null, getList throws on source.Count.
			dict[kMembersKey] = getList(members);
			return msg;
		}

		/// <summary>
		/// Retrieve the class data from a PelsaVel
		/// </summary>
		/// <param name="rawConfig">PelsaVel</param>
		public override void SetConfig (PelsaVel rawConfig)
		{
			PelsaVelDict dict = rawConfig.Data;
			// The existing list is cleared and refilled in place, so other holders of the same
			// list see the change, and it is not marked dirty.
			setList(members,(PelsaVelArray)dict[kMembersKey]);
		}
		#endregion serialization
		public override int Count ()
		{
			return this.members.Count;
		}
        public override BaseCollection Clone()
        {
            // The clone gets its own copy of the list, while this instance keeps its original
            // list; Perpetrator items are not copied either way.
            object clone = this.MemberwiseClone();
            List<Perpetrator> newList = new List<Perpetrator>();
            foreach(Perpetrator p in this.members)
            {
            newList.Add(p);
            }
            ((EDirPerpetratorCollection)clone).members = newList;
            return (BaseCollection)clone;
        }

		#region serialization
		//***************************************************************
		//For Serialization
		//***************************************************************
		/// <summary> 
		/// Constructor
		/// needed for ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		protected EDirPerpetratorCollection( SerializationInfo info, StreamingContext context )
			:base( info, context )
		{
			this.members = (List<Perpetrator>)info.GetValue(kMembersKey, typeof(List<Perpetrator>));
		}
		/// <summary>
		/// method required by ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData(info, context);
			info.AddValue(kMembersKey, members);
		}
		#endregion
	}
}
