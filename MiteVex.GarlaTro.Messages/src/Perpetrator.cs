using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using MiteVex.Common.Messages;
using MiteVex.GarlaTro.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// A Perpetrator.
	/// </summary>
	[Serializable()]
	public class Perpetrator : MessageBase, ISerializable
	{
		#region tags

		private const string kIdentifierTag = "identifier";
		private const string kTypeTag = "type";
		private const string kIncludeSubtreeTag = "includeSubtree";

		#endregion tags

		#region private fields
		private string identifier = string.Empty;
		private PerpetratorType type;
		private bool includeSubtree;

		#endregion private fields

		#region constructors

		/// <summary>
		/// Create an empty perpetrator.
		/// </summary>
		public Perpetrator()
		{

		}

		/// <summary>
		/// Clone an existing perpetrator.
		/// </summary>
		/// <param name="original">The original perpetrator.</param>
		public Perpetrator(Perpetrator original) : base(original)
		{
			// Only value fields are copied; the identifier string is shared, which is fine because
			// strings are immutable.
			this.identifier = original.identifier;
			this.type = original.type;
			this.includeSubtree = original.includeSubtree;
		}

		/// <summary>
		/// Create a Perpetrator specifying the entire scope of the perp object.
		/// </summary>
		/// <param name="identifier">The perp identifier.</param>
		/// <param name="type">The type of perp identifier.</param>
		public Perpetrator(string identifier, PerpetratorType type)
		{
			this.identifier = identifier;
			this.type = type;
			// This constructor always starts with includeSubtree false; the three-argument
			// overload is the only one that sets it.
			this.includeSubtree = false;
		}

		/// <summary>
		/// Create a perpetrator with a specified identifier, type of identifier, and
		/// a value for includeSubtree (only applicable with basedn types).
		/// </summary>
		/// <param name="identifier"></param>
		/// <param name="type"></param>
		/// <param name="includeSubtree"></param>
		public Perpetrator(string identifier, PerpetratorType type, bool includeSubtree)
		{
			this.identifier = identifier;
			this.type = type;
			this.includeSubtree = includeSubtree;
		}

		/// <summary>
		/// Create an instance of a Perpetrator based on the content of an PelsaVelDict
		/// object.
		/// </summary>
		/// <param name="nvmd">An PelsaVelDict used to create the Perpetrator.</param>
		public Perpetrator(PelsaVelDict nvmd)
		{
			// Every key must be present, because the casts throw on a missing or null entry. The
			// type travels as an int and is cast back to the enum.
			this.identifier = (string)nvmd[kIdentifierTag];
			this.type = (PerpetratorType)(int)nvmd[kTypeTag];
			this.IncludeSubtree = (bool)nvmd[kIncludeSubtreeTag];
		}

		#endregion constructors

		#region properties

		///<inheritdoc/>
		public override int ClassSchemaRevision
		{
			get
			{
				// Raise this number whenever the serialized fields change.
				return 1;
			}
		}

		/// <summary>
		/// Get or set the identifier.
		/// </summary>
		public string Identifier
		{
			get
			{
				return identifier;
			}

			set
			{
				identifier = value;
			}
		}

		/// <summary>
		/// Get or set the type of identifier.
		/// </summary>
		public PerpetratorType Type
		{
			get
			{
				return type;
			}

			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Get or set whether to include subordinate objects for BaseDN-type 
		/// perpetrators.
		/// </summary>
		public bool IncludeSubtree
		{
			get
			{
				return this.includeSubtree;
			}

			set
			{
				this.includeSubtree = value;
			}
		}

		#endregion properties

		#region methods

		/// <summary>
		/// Get an PelsaVelDict populated with the values of this perpetrator so
		/// that it can be sent to the GarlaTro agent.
		/// </summary>
		/// <returns>The PelsaVelDict.</returns>
		public PelsaVelDict GetConfig()
		{
			PelsaVelDict result = new PelsaVelDict();
			result[kIdentifierTag] = this.identifier;
			// The enum is sent as an int to match the cast back in the PelsaVelDict constructor.
			result[kTypeTag] = (int)this.type;
			result[kIncludeSubtreeTag] = this.IncludeSubtree;
			return result;
		}

		#endregion methods

		#region Serialization support

		/// <summary>
		/// Creates a new Perpetrator based on the serialized data specified.
		/// </summary>
		/// <param name="info">The SerializationInfo containing the serialized data.</param>
		/// <param name="context">The StreamingContext for this serialization.</param>
		/// <remarks>This method is an implemenation of the ISerializable interface which
		/// allows this type to be deserialized by the .NET framework.</remarks>
		[SecurityPermission(SecurityAction.Demand,SerializationFormatter = true)]
		protected Perpetrator(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
			this.identifier = info.GetString(kIdentifierTag);
			this.type = (PerpetratorType)info.GetValue(kTypeTag, typeof(PerpetratorType));
			this.IncludeSubtree = info.GetBoolean(kIncludeSubtreeTag);
		}

		/// <summary>
		/// Writes the content of this object to the SerializationInfo object provided so
		/// that it may be serialized as an ordered set of key-value pairs.
		/// </summary>
		/// <param name="info">The place to add the serialized data to.</param>
		/// <param name="context">The StreamingContext for this serialization.</param>
		/// <remarks>This method is an implemenation of the ISerializable interface
		/// which allows this type to be serialized by the .NET framework.</remarks>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// First serialize the base class members
			base.GetObjectData(info, context);

			info.AddValue(kIdentifierTag, identifier);
			// This stores the enum value itself, while GetConfig stores an int. The deserializing
			// constructor reads it back with GetValue as PerpetratorType.
			info.AddValue(kTypeTag, type);
			info.AddValue(kIncludeSubtreeTag, this.IncludeSubtree);
		}
		#endregion Serialization Support
	}
}
