/*
 * A plain string key and value with settable properties. ExtraScanOptions keeps its type
 * selections and document categories as lists of these.
 */
using System;

namespace DLPCommon
{
    [Serializable]
   public class SerializableKeyValuePair
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
