/*
 * Registration filter settings holding include and exclude lists of Perpetrator entries plus
 * include and exclude lists of integer collection ids, reporting type index 10 and schema revision
 * 1. The lists are created lazily by their getters, and the setters mark the object dirty only
 * when a different list reference is assigned. After the base class handles its own entries,
 * GetConfig and SetConfig hand the Perpetrator lists to FilterHelper for conversion and the id
 * lists to PelsaVelArray or the inherited reader. .NET serialization stores the same four lists
 * under the same key names.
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
  using MiteVex.GarlaTro.Messages.Collections;
  using MiteVex.GarlaTro.Messages.Interfaces;

  [Serializable]
  public class WindowsAdPerpetratorFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable
  {
    /// <summary>
    /// These fields start null and stay so until a getter, a setter, the copy constructor or
    /// deserialization assigns them.
    /// </summary>
    List<Perpetrator> includeList;
    List<Perpetrator> excludeList;
    List<int> includeCollections;
    List<int> excludeCollections;

    public WindowsAdPerpetratorFilterConfig() { }

    //copy constructor
    public WindowsAdPerpetratorFilterConfig(WindowsAdPerpetratorFilterConfig original)
        : base(original)
    {
      // Reads the original's fields directly, so it sees null wherever the original's getters were
      // never called.
      this.includeList = FilterHelper.clonePerpetratorList(original.includeList);
      this.excludeList = FilterHelper.clonePerpetratorList(original.excludeList);
      this.includeCollections = ListOfInt.Clone(original.includeCollections);
      this.excludeCollections = ListOfInt.Clone(original.excludeCollections);
    }

    public override int ClassSchemaRevision
    {
      get { return 1; }
    }

    public List<Perpetrator> IncludeList
    {
      get
      {
        if (includeList == null)
        {
          includeList = new List<Perpetrator>();
        }
        return includeList;
      }
      set
      {
        // Reference comparison only: reassigning the held list, or changing it in place, does not
        // call SetDirty.
        if (includeList != value)
        {
          includeList = value;
          SetDirty();
        }
      }
    }

    public List<Perpetrator> ExcludeList
    {
      get
      {
        if (excludeList == null)
        {
          excludeList = new List<Perpetrator>();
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
      // Passes the fields, not the properties, so lists that were never read reach the helper as
      // null.
      config["includeList"] = FilterHelper.getPerpetratorList(this.includeList);
      config["excludeList"] = FilterHelper.getPerpetratorList(this.excludeList);
      config["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
      config["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
      return config;
    }

    public override void SetConfig(PelsaVelDict config)
    {
      base.SetConfig(config);
      // Each list is assigned through its setter, so SetDirty is called for every list whose
      // reference changes.
      this.IncludeList = FilterHelper.setPerpetratorList(config, "includeList");
      this.ExcludeList = FilterHelper.setPerpetratorList(config, "excludeList");
      this.IncludeCollections = listOfIntFromConfigProperty(config, "includeCollections");
      this.ExcludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");
    }

    public override int GetTypeIndex()
    {
      // A fixed value for this filter type, the same number WindowsAdPerpetratorCollection uses as
      // its CollectionType.
      return 10;
    }

    #region .NET Serialization Support


    //Deserialization constructor.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    protected WindowsAdPerpetratorFilterConfig(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // These keys must match those written in GetObjectData; a list written as null comes back
      // null and its getter recreates it empty.
      this.includeList = (List<Perpetrator>)info.GetValue("includeList", typeof(List<Perpetrator>));
      this.excludeList = (List<Perpetrator>)info.GetValue("excludeList", typeof(List<Perpetrator>));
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
