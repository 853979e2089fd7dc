using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections.Generic;

using MiteVex.Common.Messages;
using MiteVex.Common.Util;
using MiteVex.GarlaTro.Messages.Interfaces;
using MiteVex.Common.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// NetApp Event filter Configuration class
	/// </summary>
	[Serializable]
	public class NetAppEventFilterConfig : RegistrationFilterBase,
		IRegistrationFilterConfig, ISerializable
	{
        /// <summary>
        /// Constructor
        /// </summary>
        public NetAppEventFilterConfig()
        { }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="original">ebject that's being copied</param>
        public NetAppEventFilterConfig(NetAppEventFilterConfig original)
            : base(original)
        {
            // Only the include list exists for this filter; there is no exclude side to copy.
            this.includeList = ListOfInt.Clone(original.includeList);
        }

		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		#region Class members

        #region include list

        /// <summary>
        /// List of Policies to include
        /// </summary>
		private List<int> includeList;
        /// <summary>
        /// List of Policies to include
        /// </summary>
		public List<int> IncludeList
		{
			get { return includeList ?? (includeList = new List<int>()); }
			set
			{
				// The check compares list references, so a new list with equal contents still
				// marks the object dirty.
				if ((includeList != value))
				{
					includeList = value;
					SetDirty();
				}
			} 
		}

        #endregion include list

		#endregion Class members
 
		#region serialization

		/// <summary>
		/// Serialized data into a form that can be sent over the wire.
		/// </summary>
		/// <returns>PelsaVelDict</returns>
		public override PelsaVelDict GetConfig ()
		{	
			PelsaVelDict values = base.GetConfig();
			// The field is passed directly and may be null if the list was never read or assigned.
			values["includeList"] = PelsaVelArray.FromIntList( this.includeList );

			return values;
		}

		/// <summary>
		/// Retrieve the class data from a PelsaVelDict
		/// </summary>
		/// <param name="config">PelsaVelDict</param>
		public override void SetConfig (PelsaVelDict config)
		{
			base.SetConfig (config);
			// Going through the property means a rebuilt list marks the object dirty when the
			// instance differs.
			this.IncludeList = listOfIntFromConfigProperty(config, "includeList");
		}

		#endregion serialization

		#region Required
		/// <summary>
		/// Implemented by the derived class to return it attribut type
		/// </summary>
		/// <returns>int - attribute type </returns>
		public override int GetTypeIndex ()
		{
			return RegistrationFilterTags.kNetAppEventIndex;
		}
		#endregion

		#region serialization
		//***************************************************************
		//For Serialization
		//***************************************************************
		/// <summary> 
		/// Constructor
		/// needed for ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		protected NetAppEventFilterConfig( SerializationInfo info, StreamingContext context )
			:base( info, context )
		{
			includeList = (List<int>)info.GetValue("includeList", typeof(List<int>));
		}
		/// <summary>
		/// method required by ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		void ISerializable.GetObjectData( SerializationInfo info, StreamingContext context )
		{
			// GetObjectData is explicit here too; base data must be written before the include
			// list to match the constructor.
			base.GetObjectData (info, context);
			info.AddValue("includeList", includeList);
		}
		#endregion
	}
}
