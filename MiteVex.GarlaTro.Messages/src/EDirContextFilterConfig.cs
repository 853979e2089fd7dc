/*
 * Registration filter settings built from include and exclude lists of FilterContext entries plus
 * include and exclude lists of integer collection ids, reporting type index 3 and schema revision
 * 2. Each list is created lazily by its property getter, and each setter marks the object dirty
 * only when a different list reference is assigned. GetConfig and SetConfig let the base class
 * handle its own entries first and then write or read the four lists under the same key names that
 * .NET serialization uses. The explicit IRegistrationFilterConfig.PersistenceStatus member
 * forwards to the base class.
 */
namespace MiteVex.GarlaTro.Messages
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using System.Security.Permissions;
  using MiteVex.Common.Messages;
  using MiteVex.Common.Messages.Enumerations;
  using MiteVex.Common.Util;
  using MiteVex.GarlaTro.Messages.Interfaces;

  [Serializable]
  public class EDirContextFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable
  {
    /// <summary>
    /// All four lists start null and stay so until a getter, a setter, the copy constructor or
    /// deserialization assigns them.
    /// </summary>
    List<FilterContext> includeList;
    List<FilterContext> excludeList;
    List<int> includeCollections;
    List<int> excludeCollections;

    public EDirContextFilterConfig() { }

    //copy constructor
    public EDirContextFilterConfig(EDirContextFilterConfig original)
        : base(original)
    {
      this.includeList = FilterHelper.cloneFilterContextList(original.includeList);
      this.excludeList = FilterHelper.cloneFilterContextList(original.excludeList);
      this.includeCollections = ListOfInt.Clone(original.includeCollections);
      this.excludeCollections = ListOfInt.Clone(original.excludeCollections);
    }

    public override int ClassSchemaRevision
    {
      get { return 2; }
    }

    public List<FilterContext> IncludeList
    {
      get
      {
        if (includeList == null)
        {
          includeList = new List<FilterContext>();
        }
        return includeList;
      }
      set
      {
        // Reference comparison only: assigning the list already held does not call SetDirty, and
        // neither does editing a list in place.
        if (includeList != value)
        {
          includeList = value;
          SetDirty();
        }
      }
    }

    public List<FilterContext> ExcludeList
    {
      get
      {
        if (excludeList == null)
        {
          excludeList = new List<FilterContext>();
        }
        return excludeList;
      }
      set
      {
        if (excludeList != value)
        {
          excludeList = value;
          SetDirty();
        }
      }
    }

    public List<int> IncludeCollections
    {
      get
      {
        if (includeCollections == null)
        {
          includeCollections = new List<int>();
        }
        return includeCollections;
      }
      set
      {
        if (includeCollections != value)
        {
          includeCollections = value;
          SetDirty();
        }
      }
    }

    public List<int> ExcludeCollections
    {
      get
      {
        if (excludeCollections == null)
        {
          excludeCollections = new List<int>();
        }
        return excludeCollections;
      }
      set
      {
        if (excludeCollections != value)
        {
          excludeCollections = value;
          SetDirty();
        }
      }
    }

    public override PelsaVelDict GetConfig()
    {
      PelsaVelDict config = base.GetConfig();
      // The two FilterContext lists are read through their properties, so a null field is first
      // replaced by an empty list; the two id lists pass the fields as they are, which may be
      // null.
      config["includeList"] = FilterHelper.getFilterContextList(this.IncludeList);
      config["excludeList"] = FilterHelper.getFilterContextList(this.ExcludeList);
      config["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
      config["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
      return config;
    }

    public override void SetConfig(PelsaVelDict config)
    {
      base.SetConfig(config);
      // Assigning through the setters calls SetDirty whenever a returned list is a different
      // reference from the one held.
      this.IncludeList = FilterHelper.setFilterContextList(config, "includeList");
      this.ExcludeList = FilterHelper.setFilterContextList(config, "excludeList");
      this.IncludeCollections = listOfIntFromConfigProperty(config, "includeCollections");
      this.ExcludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");
    }

    public override int GetTypeIndex()
    {
      // A fixed value for this filter type; the domain filter returns 1 and the perpetrator filter
      // 10.
      return 3;
    }

    #region .NET Serialization Support
    //Deserialization constructor.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    protected EDirContextFilterConfig(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // These keys must match GetObjectData; since the fields are written directly, a list never
      // read before serialization comes back null and its getter recreates it empty.
      this.includeList = (List<FilterContext>)info.GetValue("includeList", typeof(List<FilterContext>));
      this.excludeList = (List<FilterContext>)info.GetValue("excludeList", typeof(List<FilterContext>));
      this.includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
      this.excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
    }

    //Serialization function.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // The base class writes its own data first, matching the base constructor call in the
      // deserialization constructor.
      base.GetObjectData(info, context);
      info.AddValue("includeList", this.includeList);
      info.AddValue("excludeList", this.excludeList);
      info.AddValue("includeCollections", this.includeCollections);
      info.AddValue("excludeCollections", this.excludeCollections);
    }
    #endregion

    #region IRegistrationFilterConfig

    PersistenceStatus IRegistrationFilterConfig.PersistenceStatus
    {
      get
      {
        // Base access is not dispatched virtually, so the interface path reaches the base class
        // implementation directly.
        return base.PersistenceStatus;
      }
      set
      {
        base.PersistenceStatus = value;
      }
    }
    #endregion
  }
}
