/*
 * A serializable collection of Perpetrator entries that sets CollectionType to 10 and converts to
 * and from a PelsaVel dictionary holding, under kMembersKey, an array with one dictionary per
 * entry. The default constructor creates an empty list up front, and GetConfig, SetConfig, Count
 * and Clone use the field directly rather than the property. The private getList and setList
 * helpers translate between the list and the PelsaVel array one entry at a time.
 */
namespace MiteVex.GarlaTro.Messages.Collections
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;
  using System.Security.Permissions;
  using MiteVex.Common.Messages;

  [Serializable]
  public class WindowsAdPerpetratorCollection : BaseCollection
  {
    private List<Perpetrator> members = null;

    public WindowsAdPerpetratorCollection()
    {
      this.CollectionType = 10;
      // The list exists from construction, so on this path Count needs no null check.
      this.members = new List<Perpetrator>();
    }

    // Copy constructor
    public WindowsAdPerpetratorCollection(WindowsAdPerpetratorCollection original)
      : base(original)
    {
      // deep copy.
      this.members = FilterHelper.clonePerpetratorList(original.members);
    }

    /// <summary>
    /// Current schema revision. This is a class constant that class may override when its schema changes
    /// </summary>
    public override int ClassSchemaRevision
    {
      get { return 1; }
    }

    public List<Perpetrator> Members
    {
      // Creates and stores an empty list on first read if the field is null.
      get { return this.members ?? (this.members = new List<Perpetrator>()); }

      set
      {
        if (this.members != value)
        {
          this.members = value;
          this.SetDirty();
        }
      }
    }

    #region Helpers

    private PelsaVelArray getList(List<Perpetrator> source)
    {
      // The capacity is only a hint; null entries are skipped below, so three members with one
      // null produce a two-element array.
      PelsaVelArray n = new PelsaVelArray(source.Count);
      foreach (Perpetrator item in source)
      {
        if (item != null)
        {
          n.Add(item.GetConfig());
        }
      }
      return n;
    }

    private void setList(List<Perpetrator> destination, PelsaVelArray source)
    {
      // Clears and refills the given list in place, so every other holder of the same list sees
      // the new contents.
      destination.Clear();
      Perpetrator p;

      // Each array element must be a PelsaVelDict; any other element type makes the foreach cast
      // throw InvalidCastException.
      foreach (PelsaVelDict n in source)
      {
        p = new Perpetrator(n);
        destination.Add(p);
      }
    }

    #endregion Helpers

    #region IMessage

    public override PelsaVel GetConfig()
    {
      PelsaVel r = new PelsaVel();
      PelsaVelDict d = (PelsaVelDict)r.Data;
      d[kMembersKey] = getList(this.members);
      return r;
    }

    public override void SetConfig(PelsaVel rawConfig)
    {
      PelsaVelDict d = (PelsaVelDict)rawConfig.Data;

      // Writes into the existing list instead of replacing it, so SetDirty is not called here.
      this.setList(this.members, (PelsaVelArray)d[kMembersKey]);
    }

    public override int Count()
    {
      return this.members.Count;
    }

    public override BaseCollection Clone()
    {
      //shallow copy
      WindowsAdPerpetratorCollection clone = (WindowsAdPerpetratorCollection)this.MemberwiseClone();
      // deep copy
      List<Perpetrator> m = new List<Perpetrator>();
      // Gives the clone its own list, so adding or removing members on either object does not
      // change the other.
      foreach(var member in this.members)
      {
        m.Add(member);
      }
      clone.members = m;
      return clone;
    }

    #endregion IMessage

    #region .NET Serialization Support

    // Deserialization constructor.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    protected WindowsAdPerpetratorCollection(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // Restores the list exactly as GetObjectData wrote it under kMembersKey.
      this.members = (List<Perpetrator>)info.GetValue(kMembersKey, typeof(List<Perpetrator>));
    }

    // Serialization function.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue(kMembersKey, this.members);
    }

    #endregion .NET Serialization Support
  }
}
