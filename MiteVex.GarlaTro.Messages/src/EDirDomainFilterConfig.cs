/*
 * Registration filter settings made of include and exclude string lists plus include and exclude
 * lists of integer collection ids, reporting type index 1 and schema revision 2. Every list is
 * created empty by its property getter on first read, and every setter calls SetDirty only when a
 * new reference is assigned. GetConfig and SetConfig run the base class first and then write or
 * read the four lists under the same key names that .NET serialization uses. The explicit
 * IRegistrationFilterConfig.PersistenceStatus member forwards to the base class.
 */
namespace MiteVex.GarlaTro.Messages
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Runtime.Serialization;
  using System.Security.Permissions;
  using MiteVex.Common.Messages;
  using MiteVex.Common.Messages.Enumerations;
  using MiteVex.Common.Util;
  using MiteVex.GarlaTro.Messages.Collections;
  using MiteVex.GarlaTro.Messages.Interfaces;

  [Serializable]
  public class EDirDomainFilterConfig : RegistrationFilterBase, IRegistrationFilterConfig, ISerializable
  {
    /// <summary>
    /// Both string lists start null; the getters replace null with an empty StringCollection.
    /// </summary>
    private StringCollection includeList = null;
    private StringCollection excludeList = null;
    List<int> includeCollections;
    List<int> excludeCollections;

    public EDirDomainFilterConfig() { }

    //copy constructor
    public EDirDomainFilterConfig(EDirDomainFilterConfig original)
        : base(original)
    {
      this.includeList = MiteVex.Common.Util.StringUtil.CloneStringCollection(original.includeList);
      this.excludeList = MiteVex.Common.Util.StringUtil.CloneStringCollection(original.excludeList);
      this.includeCollections = ListOfInt.Clone(original.includeCollections);
      this.excludeCollections = ListOfInt.Clone(original.excludeCollections);
    }

    public override int ClassSchemaRevision
    {
      get { return 2; }
    }

    public StringCollection IncludeList
    {
      get
      {
        if (includeList == null)
        {
          includeList = new StringCollection();
        }
        return includeList;
      }
      set
      {
        // Reference check only: reassigning the same list, or editing it in place, does not mark
        // the object dirty.
        if (includeList != value)
        {
          includeList = value;
          SetDirty();
        }
      }
    }

    public StringCollection ExcludeList
    {
      get
      {
        if (excludeList == null)
        {
          excludeList = new StringCollection();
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
      // Reads the fields rather than the properties, so a list that was never touched is passed on
      // as null.
      config["includeList"] = PelsaVelArray.FromStringCollection(this.includeList);
      config["excludeList"] = PelsaVelArray.FromStringCollection(this.excludeList);
      config["includeCollections"] = PelsaVelArray.FromIntList(this.includeCollections);
      config["excludeCollections"] = PelsaVelArray.FromIntList(this.excludeCollections);
      return config;
    }

    public override void SetConfig(PelsaVelDict config)
    {
      base.SetConfig(config);
      // stringCollectionFromConfigProperty and listOfIntFromConfigProperty are inherited; each
      // result goes through its setter, so SetDirty runs whenever it differs from the held
      // reference.
      this.IncludeList = stringCollectionFromConfigProperty(config, "includeList");
      this.ExcludeList = stringCollectionFromConfigProperty(config, "excludeList");
      this.IncludeCollections = listOfIntFromConfigProperty(config, "includeCollections");
      this.ExcludeCollections = listOfIntFromConfigProperty(config, "excludeCollections");  
    }

    public override int GetTypeIndex()
    {
      // A fixed value for this filter type; the context filter returns 3 and the perpetrator
      // filter 10.
      return 1;
    }

    #region .NET Serialization Support

    //Deserialization constructor.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    protected EDirDomainFilterConfig(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // Key names mirror GetObjectData; a list that was null when written comes back null and is
      // recreated by its getter on the next read.
      this.includeList = (StringCollection)info.GetValue("includeList", typeof(StringCollection));
      this.excludeList = (StringCollection)info.GetValue("excludeList", typeof(StringCollection));
      this.includeCollections = (List<int>)info.GetValue("includeCollections", typeof(List<int>));
      this.excludeCollections = (List<int>)info.GetValue("excludeCollections", typeof(List<int>));
    }

    //Serialization function.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // The base class writes its data first, in step with the base constructor call during
      // deserialization.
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
         // Base access is not dispatched virtually, so this reaches the base class implementation
         // directly.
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
