/*
 * Holds a context string with a subtree flag and converts it both to and from a PelsaVelDict and a
 * binary stream. The dictionary uses the keys "context" and "subtree", while the stream stores the
 * flag under "includeSubtree", so each round trip must keep to its own pair of key names.
 */
using System;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Carries one context string and whether its subtree is covered. It travels either through
	/// binary serialization or as an PelsaVelDict built by GetConfig.
	/// </summary>
	[Serializable]
	public class FilterContext: MessageBase, ISerializable
	{
		private string	context			= string.Empty;
		private bool	includeSubtree	= false;

		public FilterContext()
		{
		}

		public FilterContext( FilterContext original ) : base (original)
		{
			this.context		= original.context;
			this.includeSubtree = original.includeSubtree;
		}

		/// <summary>
		/// No base copy happens here, so base fields get whatever MessageBase's parameterless
		/// constructor sets.
		/// </summary>
		public FilterContext( string context, bool includeSubtree )
		{
			this.context		= context;
			this.includeSubtree = includeSubtree;
		}

		/// <summary>
		/// Both entries must be present and hold a string and a boxed bool; a missing or null
		/// "subtree" value fails the bool unboxing.
		/// </summary>
		public FilterContext( PelsaVelDict nvmd )
		{
			this.context		= ( string  ) nvmd[ "context" ];
			this.includeSubtree = ( bool ) nvmd[ "subtree"	];
		}

		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		public string Context
		{
			get { return this.context; }
			set { this.context = value; }
		}

		public bool IncludeSubtree
		{
			get { return this.includeSubtree; }
			set { this.includeSubtree = value; }
		}

		public PelsaVelDict GetConfig()
		{
			PelsaVelDict retVal = new PelsaVelDict();

			// These keys must match the ones read by the PelsaVelDict constructor.
			retVal[ "context"	] = this.Context;
			retVal[ "subtree"	] = this.IncludeSubtree;

			return retVal;
		}

		#region ISerializable Members

		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		protected FilterContext( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			this.context		= info.GetString( "context"	);
			this.includeSubtree	= info.GetBoolean( "includeSubtree"	);
		}

		[System.Security.Permissions.SecurityPermission(
			 System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData(info, context );

			info.AddValue( "context"		, this.context			);
			info.AddValue( "includeSubtree"	, this.includeSubtree	);
		}

		#endregion ISerializable Members
	}
}
