/*
 * Holds a set of BaseCollection objects keyed by integer id, together with the configuration
 * revision they were built from. All access goes through the Collections property, which creates
 * the Hashtable on first use, so Count, the indexer, Add, ContainsKey and Remove all work on a
 * freshly constructed instance. The table and the revision are written to and read back from .NET
 * serialization under fixed key names.
 */
namespace MiteVex.GarlaTro.Messages.Collections
{
  using System;
  using System.Collections;
  using System.Runtime.Serialization;
  using System.Security.Permissions;
  using MiteVex.Common.Messages;

  [Serializable]
  public class CollectionSet : MessageBase, ISerializable
  {
    /// <summary>
    /// Stays null until Collections is first read, and null is what GetObjectData writes if it was
    /// never read.
    /// </summary>
    private Hashtable collections = null;
    private long revision;

    public CollectionSet() { }

    public override int ClassSchemaRevision { get { return 1; } }

    public Hashtable Collections
    {
      get
      {
        if (collections == null)
        {
          // 41 is only the starting capacity; the table grows as entries are added.
          collections = new Hashtable(41);
        }
        return collections;
      }

      set { collections = value; }
    }

    /// <summary>
    /// revision of the configuration used to create this CollectionSet
    /// </summary>
    public long Revision
    {
      get { return revision; }

      set { revision = value; }
    }

    /// <summary>
    /// Count
    /// </summary>
    public int Count
    {
      get { return this.Collections.Count; }
    }

    public BaseCollection this[int key]
    {
      get
      {
        BaseCollection retValue = null;
        // Hashtable returns null for a missing key, so an unknown id yields null, while an entry
        // that is not a BaseCollection makes the cast throw.
        retValue = (BaseCollection)Collections[key];
        return retValue;
      }

      // Overwrites any existing entry for the key, unlike Add.
      set { Collections[key] = value; }
    }

    public void Add(int collectionId, BaseCollection collection)
    {
      // Hashtable.Add throws ArgumentException when the id is already present; use the indexer to
      // replace an entry.
      Collections.Add(collectionId, collection);
    }

    public bool ContainsKey(int key)
    {
      bool retValue = false;
      retValue = Collections.ContainsKey(key);
      return retValue;
    }

    public void Remove(int key)
    {
      // Removing an id that is not present does nothing.
      Collections.Remove(key);
    }

    #region .NET Serialization Support

    // Deserialization constructor.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    protected CollectionSet(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      // These key names must match the ones written in GetObjectData.
      collections = (Hashtable)info.GetValue("Collections", typeof(Hashtable));
      revision = info.GetInt64("revision");
    }

    // Serialization function.
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("Collections", collections);
      info.AddValue("revision", revision);
    }

    #endregion .NET Serialization Support
  }
}
