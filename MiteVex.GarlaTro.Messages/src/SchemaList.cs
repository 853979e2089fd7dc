using System;
using System.Collections;
using System.Runtime.Serialization;
using MiteVex.Common.Messages;
using MiteVex.GarlaTro.Messages.Enumerations;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Summary description for SchemaList.
	/// </summary>
	[Serializable]
	public class SchemaList : MessageBase
	{
		//##########################################################################################################
		//#                                      Fields                                                            #
		//##########################################################################################################

		protected ArrayList			items;
		/// <summary>
		/// Kept apart from items and never updated when items change. Callers set it themselves, so
		/// it can differ from items.Count.
		/// </summary>
		protected int				count;
		protected LdapSchemaElementType   type;
		
		//##########################################################################################################
		//#                                      Constructors                                                      #
		//##########################################################################################################

		/// <summary>
		/// Default constructor
		/// </summary>
		public SchemaList() 
		{
			// Created empty here so Items is never null after default construction. The
			// deserializing constructor replaces it with whatever was stored.
			items						= new ArrayList();
		}

		//##########################################################################################################
		//#                                   Schema class versioning                                              #
		//##########################################################################################################
		#region class Property
		public override int ClassSchemaRevision
		{
			get { return 1; }
		}
		#endregion
		//##########################################################################################################
		//#                                   Property methods                                                     #
		//##########################################################################################################
		#region items Property
		public ArrayList Items
		{
			get { return items; }
			set { items = value; }
		}
		#endregion
		#region count Property
		public int Count
		{
			get { return count; }
			set { count = value; }
		}
		#endregion
		#region type Property
		public LdapSchemaElementType Type
		{
			get { return type; }
			set { type = value; }
		}
		#endregion
	
		//##########################################################################################################
		//#                                    Deserializing constructors                                          #
		//##########################################################################################################

		//========================================================================
		/// <summary>
		/// Deserializing constructor for class SchemaList.
		/// </summary>
		/// <param name="info">Result of the previous call to getObjectData()</param>
		/// 
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		protected SchemaList(SerializationInfo info, StreamingContext context): base(info, context)
		{
			// Key names and order here must mirror GetObjectData, or reading a stored list fails.
			items								= (ArrayList)              info.GetValue("items", typeof(ArrayList));
			count								= (int)			           info.GetValue("count", typeof(int));
			type								= (LdapSchemaElementType)  info.GetValue("type", typeof(LdapSchemaElementType));
		}

		//##########################################################################################################
		//#                                  ISerializable Members                                                 #
		//##########################################################################################################

		//=====================================================================================
		// METHOD: GetObjectData()
		//=====================================================================================
		/// <summary>
		/// Serialize this object by adding values to the SerializationInfo instance. (Called
		/// by the serialization facility during serialization.)
		/// </summary>
		/// <param name="info">is a SerializationInfo structure to be filled with values that
		/// describe this object in a serialized form.</param>
		///
		/// <param name="context"> specifies the serialization's source and destination.
		/// </param>
		/// 
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData (info, context);   // Serialize base-class fields

			// Serialize fields declared at this level.
			info.AddValue("items", items);
			info.AddValue("count", count);
			// Stored as the enum value. Renumbering LdapSchemaElementType would change how stored
			// lists read back.
			info.AddValue("type", type);
		}
	}
}
