/*
 * Identifies a scan by a Guid plus a display name, and only the Guid takes part in equality and
 * hashing. Two ScanIds with the same Guid and different names are therefore equal and collide as
 * dictionary keys.
 */
using System;

namespace DLPCommon
{
    [Serializable]
    public class ScanId
    {
        public ScanId()
        {
            Value = "Default";
        }

        public ScanId(Guid guid, string name)
        {
            Guid = guid;
            Value = name;
        }

        public string Value { get; set; }
        public Guid Guid { get; set; }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ScanId;
            if (other == null)
                return false;

            return Guid.Equals(other.Guid);
        }
    }


}
