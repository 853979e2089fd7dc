/*
 * Abstract registration filter for file-system paths that holds a list of FsPath entries, a
 * collection of wildcard strings and a uint filter mask. GetConfig flattens each FsPath into a
 * PelsaVelDict with fixed keys, and SetConfig rebuilds new FsPath objects from those keys.
 * SetConfig treats the "include" key as optional, defaulting it to false, and keeps the current
 * mask when "filterMask" cannot be unboxed as a uint. The copy constructor deep-copies the paths,
 * and subclasses such as LinuxFsPathFilterConfig override the type index.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Security.Permissions;
using System.Runtime.Serialization;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;
using IRegistrationFilterConfig = MiteVex.GarlaTro.Messages.Interfaces.IRegistrationFilterConfig;

namespace MiteVex.GarlaTro.Messages
{
	[Serializable]
	public abstract class FsPathFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable
	{
		// Collection of MiteVex.GarlaTro.Messages.FsPath objects 
		private ArrayList paths;

		// Collection of strings for wild cards.
		private StringCollection wildCards;

		// Contains stuff such as create, delete, size, sacl, etc. 
		private uint filterMask;

		public FsPathFilterConfig() : base()
		{}
		/// <summary>
		/// Read through the Paths property so a null source gives an empty list; each FsPath is
		/// copied through its own copy constructor.
		/// </summary>
		public FsPathFilterConfig(FsPathFilterConfig original) : base(original)
		{
			// Paths
			paths = new ArrayList(original.Paths.Count);
			foreach (FsPath path in original.Paths)
			{
				paths.Add(new FsPath(path));
			}

			// Wild cards
			wildCards = StringUtil.CloneStringCollection(original.WildCards);

			// Filter mask
			filterMask = original.filterMask;
		}

		public override int ClassSchemaRevision { get { return(1); } }

		/// <summary>
		/// There is no setter; callers change the returned list in place, which does not call
		/// SetDirty.
		/// </summary>
		public ArrayList Paths
		{
			get
			{
				if (paths == null) { paths = new ArrayList(); }
				return(paths);
			}
		}

		public StringCollection WildCards
		{
			get
			{
				if (wildCards == null)
				{
					wildCards = new StringCollection();
				}
				return(wildCards);
			}
			set
			{
				if (wildCards != value)
				{
					wildCards = value;
				}
			}
		}

		public uint FilterMask
		{
			get
			{
				return(filterMask);
			}
			set
			{
				if (filterMask != value)
				{
					filterMask = value;
					SetDirty();
				}
			}
		}

		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict config = base.GetConfig();

			// Paths
			PelsaVelArray pathsArray = new PelsaVelArray();
			// The "paths" key is written only when at least one path exists; a null or empty list
			// leaves it out.
			if (paths != null && paths.Count > 0)
			{
				foreach (FsPath path in paths)
				{
					PelsaVelDict pathDict = new PelsaVelDict();

					// "_csv" records the FsPath schema revision; SetConfig does not read it back.
					pathDict["_csv"]               = path.ClassSchemaRevision;
					pathDict["domain"]             = path.Domain;
					pathDict["computer"]           = path.Computer;
					pathDict["path"]               = path.Path;
					pathDict["isDirectory"]        = path.IsDirectory;
					pathDict["include"]            = path.IncludeSubdirectory;
					pathsArray.Add(pathDict);
				}
				config["paths"] = pathsArray;
			}

			// Filter mask
			config["filterMask"] = filterMask;

			// Wild Cards
			config["wildCards"] = PelsaVelArray.FromStringCollection(wildCards);

			return(config);
		}

		public override void SetConfig(PelsaVelDict config)
		{
			base.SetConfig(config);

			PelsaVelArray pathsArray = (PelsaVelArray)config["paths"];
			// The path list is replaced, not merged, and the field is set directly, so SetConfig
			// makes no SetDirty call for paths.
			paths = new ArrayList();
			if (pathsArray != null && pathsArray.Count > 0)
			{
				FsPath path;
				// Every element must be a PelsaVelDict, and domain, computer, path and isDirectory
				// must be present with matching types; only "include" may be absent.
				foreach (PelsaVelDict pathDict in pathsArray)
				{
					path                     = new FsPath();
					path.Domain              = (string)pathDict["domain"];
					path.Computer            = (string)pathDict["computer"];
					path.Path                = (string)pathDict["path"];
					path.IsDirectory         = (bool)pathDict["isDirectory"];
					if (pathDict.ContainsKey("include"))
					{
						path.IncludeSubdirectory = (bool)pathDict["include"];
					}
					else
					{
						path.IncludeSubdirectory = false;
					}
					paths.Add(path);
				}
			}

			try
			{
				// Unboxing succeeds only for a boxed uint; any other type, or null, throws, and
				// the catch keeps the current mask, which is 0 on a new instance.
				filterMask = (uint)config["filterMask"];
			}
			catch
			{
				// legacy type of FilterMask uses asn.1 type OPTIONAL and can conflict
				// with 4.0 CSV type.
			}
			
			wildCards = RegistrationFilterBase.stringCollectionFromConfigProperty(config, "wildCards");
		}

		/// <summary>
		/// Subclasses may override this, as LinuxFsPathFilterConfig does.
		/// </summary>
		public override int GetTypeIndex()
		{
			return(12);
		}

		#region ISerializable Members

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected FsPathFilterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Restores the FsPath list as written by GetObjectData, so the FsPath objects must
			// themselves be serializable.
			paths              =
				(ArrayList)info.GetValue("paths", typeof(ArrayList));
			filterMask         = info.GetUInt32("filterMask");
			wildCards          =
				(StringCollection)info.GetValue("wildCards", typeof(StringCollection));
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("paths",              paths);
			info.AddValue("filterMask",         filterMask);
			info.AddValue("wildCards",          wildCards);
		}
		#endregion
		#region IRegistrationFilterConfig Members

		/// <summary>
		/// Explicit interface member that forwards to the inherited PersistenceStatus property.
		/// </summary>
		PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
		{
			get
			{
				return(PersistenceStatus);
			}
			set
			{
				PersistenceStatus = value;
			}
		}
		#endregion
	}
}
