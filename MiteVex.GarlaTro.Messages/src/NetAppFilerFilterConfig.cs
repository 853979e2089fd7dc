/*
 * Holds a registration filter over remote servers and storage ids: two Hashtables of RemoteServer
 * entries (include and exclude) plus two int lists of collection ids. GetConfig turns each table
 * into a PelsaVelDict of per-server dicts keyed by the braced GUID text. SetConfig rebuilds the
 * tables from that shape through populateList, keyed by Guid. The copy constructor builds a new
 * RemoteServer for each entry, so the copy holds none of the original's server objects. The
 * ISerializable constructor and GetObjectData carry the same four members under the same key
 * names.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using log4net;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;
using MiteVex.GarlaTro.Messages.Interfaces;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Filer filter Configuration
	/// </summary>
	[Serializable]
	public class NetAppFilerFilterConfig : RegistrationFilterBase, 
		IRegistrationFilterConfig, ISerializable
	{
		private static readonly ILog log = 
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public NetAppFilerFilterConfig()
		{
			// All four members start empty here; the properties would also create them on first
			// read.
			this.includeList = new Hashtable();
			this.excludeList = new Hashtable();
			this.includeCollections = new List<int>();
			this.excludeCollections = new List<int>();
		}

		public NetAppFilerFilterConfig(NetAppFilerFilterConfig original)
			: base(original)
		{
			// Reading through IncludeList and ExcludeList creates empty tables on the original if
			// its fields were null, so this loop never walks a null table; keys are reused as they
			// are and only the values are copied.
			this.includeList = new Hashtable(original.IncludeList.Count);
			foreach(DictionaryEntry pair in original.IncludeList)
			{
				// Each value must be a RemoteServer, or the cast throws InvalidCastException.
				this.includeList.Add(pair.Key, new RemoteServer(
					(RemoteServer)pair.Value));
			}
			this.excludeList = new Hashtable(original.ExcludeList.Count);
			foreach(DictionaryEntry pair in original.ExcludeList)
			{
				this.excludeList.Add(pair.Key, new RemoteServer(
					(RemoteServer)pair.Value));
			}
			this.includeCollections = ListOfInt.Clone(original.IncludeCollections);
			this.excludeCollections = ListOfInt.Clone(original.ExcludeCollections);
		}

		public override int ClassSchemaRevision
		{
			get { return 1; }
		}

		private Hashtable includeList;
		public Hashtable IncludeList
		{
			get { return this.includeList ?? (this.includeList = new Hashtable()); }
			set
			{
				// Setting the same table instance again does not call SetDirty, and changes made
				// inside the table through the getter never mark the object dirty.
				if (this.includeList != value)
				{	
					this.includeList = value;
					SetDirty();
				}
			}
		}

		private Hashtable excludeList;
		public Hashtable ExcludeList
		{
			get { return this.excludeList ?? (this.excludeList = new Hashtable()); }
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
		/// List of Storage Ids to include explicitly
		/// </summary>
		private List<int> includeCollections;
		/// <summary>
		/// List of Storage Ids to include explicitly
		/// </summary>
		public List<int> IncludeCollections
		{
			get { return includeCollections ?? (includeCollections = new List<int>()); }
			set
			{
				if (includeCollections != value)
				{
					includeCollections = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// List of Storage Ids to exclude
		/// </summary>
		private List<int> excludeCollections;
		/// <summary>
		/// List of Storage Ids to exclude
		/// </summary>
		public List<int> ExcludeCollections
		{
			get { return excludeCollections ?? (excludeCollections = new List<int>()); }
			set
			{
				if (excludeCollections != value)
				{
					excludeCollections = value;
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Serialized data into a form that can be sent over the wire.
		/// </summary>
		/// <returns>PelsaVelDict</returns>
		public override PelsaVelDict GetConfig()
		{
			// The base values are written first and this class adds its four keys to the same
			// dict; SetConfig reads those keys back under the same names.
			PelsaVelDict values = base.GetConfig();
			values["includeList"] = this.populatePelsaVelDict(
				this.includeList, "includeList");
			values["excludeList"] = this.populatePelsaVelDict(
				this.excludeList, "excludeList");
			values["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
			values["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
				
			return values;
		}

		/// <summary>
		/// Builds one entry per server, keyed by server.IdGuid.ToString("B") rather than by the
		/// Hashtable key; that format is the 32 hex digits with hyphens, wrapped in braces. A null
		/// or empty table gives an empty dict.
		/// </summary>
		private PelsaVelDict populatePelsaVelDict(Hashtable list, string tag)
		{
			PelsaVelDict dict = new PelsaVelDict();
			if( list !=  null && list.Count > 0 )
			{
				PelsaVelDict tmp;	
				RemoteServer server;
				foreach(DictionaryEntry pair in list)
				{
					server = (RemoteServer)pair.Value;
					tmp = new PelsaVelDict();
					// populateList later parses this braced text with new Guid(string), which
					// accepts the format.
					tmp["idGuid"] = server.IdGuid.ToString("B");
					tmp["serverName"] = server.ServerName;
					tmp["ipAddress"] = server.IpAddress;
					tmp["userName"] = server.Username;
					tmp["password"] = server.Password;
					tmp["targetAgentName"] = server.TargetAgentName;
					tmp["interval"] = server.Interval;
					// populateList ignores keyId and always sets KeyId to 1.
					tmp["keyId"] = server.KeyId;
					dict.Add(server.IdGuid.ToString("B"), tmp );
				}
			}
			return dict;
		}

		/// <summary>
		/// Retrieve the class data from a PelsaVelDict
		/// </summary>
		/// <param name="config">PelsaVelDict</param>
		public override void SetConfig (PelsaVelDict config)
		{
			// Unlike the property setters, these four assignments write the fields directly and do
			// not call SetDirty.
			base.SetConfig (config);
			this.includeList = populateList(config, "includeList");
			this.excludeList = populateList(config, "excludeList");
			this.includeCollections = listOfIntFromConfigProperty(config, "includeCollections");
			this.excludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");
		}

		/// <summary>
		/// Rebuilds every server from its stored fields. The table key becomes the Guid parsed from
		/// idGuid, not the dictionary key the entry was stored under. A null value under tag or an
		/// empty dict yields an empty Hashtable.
		/// </summary>
		private Hashtable populateList(PelsaVelDict config, string tag)
		{
			Hashtable hash = new Hashtable();
			PelsaVelDict list = (PelsaVelDict)config[tag];
			if (list != null && list.Count > 0 )
			{
				PelsaVelDict tmp;
				foreach(DictionaryEntry pair in list)
				{
					tmp = (PelsaVelDict)pair.Value;
					// Two entries with the same idGuid make Hashtable.Add throw ArgumentException,
					// and text that is not a GUID makes the Guid constructor throw
					// FormatException. interval must be stored as a boxed int for the cast to
					// succeed.
					hash.Add( new Guid((String)tmp["idGuid"]),
						new RemoteServer()
						{
							IdGuid = new Guid((String)tmp["idGuid"]), 
							ServerName = (String)tmp["serverName"], 
							IpAddress = (String)tmp["ipAddress"],
							Username= (String)tmp["userName"],
							Password = (String)tmp["password"],
							TargetAgentName = (String)tmp["targetAgentName"],
							Interval =  (int)tmp["interval"],
							KeyId = 1
						});
				}
			}
			return hash;
		}

		#region Required
		/// <summary>
		/// Implemented by the derived class to return it attribut type
		/// </summary>
		/// <returns>int - attribute type </returns>
		public override int GetTypeIndex()
		{
			return RegistrationFilterTags.kNetAppFilerIndex;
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
		protected NetAppFilerFilterConfig( SerializationInfo info, StreamingContext context )
			:base( info, context )
		{
			// Key names and types must match those written by GetObjectData below.
			includeList = (Hashtable)info.GetValue("includeList", typeof(Hashtable));
			excludeList = (Hashtable)info.GetValue("excludeList", typeof(Hashtable));
			includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
			excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
		}
		/// <summary>
		/// method required by ISerializable
		/// </summary>
		[SecurityPermission( SecurityAction.Demand, SerializationFormatter=true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData (info, context);
			// Writes through the properties, so a null field is replaced by an empty collection
			// and the stream never holds null for these four members.
			info.AddValue("includeList", this.IncludeList);
			info.AddValue("excludeList", this.ExcludeList);
			info.AddValue("includeCollections", this.IncludeCollections);
			info.AddValue("excludeCollections", this.ExcludeCollections);
		}
		#endregion
	}
}
