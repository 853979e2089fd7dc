/*
 * Configures an IP address registration filter as include and exclude string lists plus int lists
 * for included and excluded collections, with an obsolete include flag and attribute list still
 * carried along. The same state moves three ways: through the copy constructor, through GetConfig
 * and SetConfig using a PelsaVelDict whose key names match RegistrationFilterTags constants, and
 * through binary serialization. Setters mark the base persistent object dirty only when the value
 * or reference changes, and getters create empty collections on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.Serialization;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;
using MiteVex.Common.Resources;

namespace MiteVex.GarlaTro.Messages
{
	[Serializable]
	public class IpAddressFilterConfig : RegistrationFilterBase, GarlaTro.Messages.Interfaces.IRegistrationFilterConfig, ISerializable
	{
		[Obsolete]
		private	ArrayList				attributeList		= null;

		private	StringCollection		includeList		= null;
		private	StringCollection		excludeList		= null;
		private	List<int>				includeCollections	= null;
		private	List<int>				excludeCollections	= null;

		[Obsolete]
		private bool					include		= true;

		public IpAddressFilterConfig()
		{
		}

		/// <summary>
		/// Each collection comes from a clone helper instead of the original's reference; the
		/// obsolete fields are copied too, so old-style settings survive a copy.
		/// </summary>
		public IpAddressFilterConfig( IpAddressFilterConfig original )
			: base( original )
		{
			this.include				= original.include;
			this.attributeList			= FilterHelper.cloneStringArrayList( original.attributeList );
			this.includeList			= StringUtil.CloneStringCollection( original.includeList );
			this.excludeList			= StringUtil.CloneStringCollection( original.excludeList );
			this.includeCollections		= ListOfInt.Clone( original.includeCollections );
			this.excludeCollections		= ListOfInt.Clone( original.excludeCollections );
		}

		public override int ClassSchemaRevision
		{
			get { return 2; }
		}

		[Obsolete]
		public bool Include
		{
			get { return this.include; }
			set
			{
				// Assigning the current value leaves the record clean, so for this bool a
				// SetConfig with the same value marks nothing dirty.
				if ( this.include != value )
				{
					this.include = value;
					this.SetDirty();
				}
			}
		}

		[Obsolete]
		public ArrayList AttributeList
		{
			get
			{
				if ( this.attributeList == null )
				{
					this.attributeList = new ArrayList();
				}

				return this.attributeList;
			}

			set
			{
				if ( this.attributeList != value )
				{
					this.attributeList = value;
					this.SetDirty();
				}
			}
		}

		public StringCollection IncludeList
		{
			get
			{
				if ( this.includeList == null )
				{
					this.includeList = new StringCollection();
				}

				return this.includeList;
			}

			set
			{
				// Reference comparison: any different collection object marks the filter dirty
				// even if it holds the same strings, and edits made through the collection the
				// getter returns never call SetDirty.
				if ( this.includeList != value )
				{
					this.includeList = value;
					this.SetDirty();
				}
			}
		}

		public StringCollection ExcludeList
		{
			get
			{
				if ( this.excludeList == null )
				{
					this.excludeList = new StringCollection();
				}

				return this.excludeList;
			}

			set
			{
				if ( this.excludeList != value )
				{
					this.excludeList = value;
					this.SetDirty();
				}
			}
		}

		public List<int> IncludeCollections
		{
			get
			{
				if ( this.includeCollections == null )
				{
					// The getter stores the new empty list, so later reads return the same
					// instance and additions made through it are kept.
					this.includeCollections= new List<int>();
				}

				return this.includeCollections;
			}

			set
			{
				if ( this.includeCollections != value )
				{
					this.includeCollections = value;
					this.SetDirty();
				}
			}
		}
		public List<int> ExcludeCollections
		{
			get
			{
				if ( this.excludeCollections == null )
				{
					this.excludeCollections = new List<int>();
				}

				return this.excludeCollections;
			}

			set
			{
				if ( this.excludeCollections != value )
				{
					this.excludeCollections = value;
					this.SetDirty();
				}
			}
		}

		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict retVal = base.GetConfig();
			retVal["include"]				= this.Include;
			// "values" goes through the AttributeList property, which substitutes an empty list
			// for null, whereas the four lists below pass the raw fields, which may still be null.
			retVal["values"]				= PelsaVelArray.FromArrayList( this.AttributeList );
			retVal["includeList"]			= PelsaVelArray.FromStringCollection( this.includeList );
			retVal["excludeList"]			= PelsaVelArray.FromStringCollection( this.excludeList );
			retVal["includeCollections"]	= PelsaVelArray.FromIntList( this.includeCollections );
			retVal["excludeCollections"]	= PelsaVelArray.FromIntList( this.excludeCollections );

			return retVal;
		}

		public override void SetConfig( PelsaVelDict config )
		{
			base.SetConfig( config );
			// Each value passes through a property setter, so every property whose value changes
			// marks the filter dirty; the key names mirror those written by GetConfig.
			this.Include			= boolFromConfigProperty( config, "include" );
			this.AttributeList		= arrayListFromConfigProperty( config, "values" );
			this.IncludeList		= stringCollectionFromConfigProperty( config,	"includeList" );
			this.ExcludeList		= stringCollectionFromConfigProperty( config,	"excludeList" );

			this.IncludeCollections	= listOfIntFromConfigProperty( config, "includeCollections" );
			this.ExcludeCollections	= listOfIntFromConfigProperty( config, "excludeCollections" );
		}

		public override int GetTypeIndex()
		{
			// Index 22, which RegistrationFilterTags.GetTag maps to "ipAddress".
			return	RegistrationFilterTags.kIpAddressIndex;
		}

		#region ISerializable Members

		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		protected IpAddressFilterConfig( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			// Every key is read unconditionally, so the stream must hold all six entries; null
			// collections come back as null, and the getters then replace them with empty ones.
			this.include			= info.GetBoolean		(	"include"			);
			this.attributeList		= (ArrayList)			info.GetValue(	"attributeList"			,
																			typeof(ArrayList)	);
			this.includeList		= (StringCollection)	info.GetValue(	"includeList"			,
																			typeof(StringCollection)	);
			this.excludeList		= (StringCollection)	info.GetValue(	"excludeList"			,
																			typeof(StringCollection)	);

			this.includeCollections	= (List<int>)	info.GetValue(	"includeCollections"	,
																			typeof(List<int>)	);
			this.excludeCollections	= (List<int>)	info.GetValue(	"excludeCollections"	,
																			typeof(List<int>)	);
		}

		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData( info, context );

			info.AddValue( "include"		, this.include			);
			info.AddValue( "attributeList"	, this.attributeList	);
			info.AddValue( "includeList"	, this.includeList		);
			info.AddValue( "excludeList"	, this.excludeList		);

			info.AddValue( "includeCollections"	, this.includeCollections );
			info.AddValue( "excludeCollections"	, this.excludeCollections );
		}

		#endregion ISerializable Members

		#region IRegistrationFilterConfig Members

		/// <summary>
		/// The explicit interface member forwards reads and writes to the class's own
		/// PersistenceStatus property.
		/// </summary>
		PersistenceStatus MiteVex.GarlaTro.Messages.Interfaces.IRegistrationFilterConfig.PersistenceStatus
		{
			get { return this.PersistenceStatus;  }

			set { this.PersistenceStatus = value;  }
		}

		#endregion
	}
}
