/*
 * Describes one scan pattern: its kind, its text value, an optional validator name and match
 * options. It links to child patterns through ChildrenIds. RootPatternGuid is a fixed identifier
 * shared by all instances, and LuhnValidator holds the validator name used for the Luhn check.
 */
using System;
using System.Collections.Generic;
namespace DLPCommon
{
    [Serializable]
    public class PatternDefinition
    {
        public static string LuhnValidator = "Luhn";
        private static Guid _rootPatternGuid = new Guid("0A501350-209C-467E-9C09-E6B1CA5ACEDE");
        public static Guid RootPatternGuid
        {
            get
            { return _rootPatternGuid; }
        }
        public PatternDefinition()
        {}

        /// <summary>
        /// Regex and Composite are aliases with the same values as Regexp and Summary, so either
        /// name parses and the two compare equal.
        /// </summary>
        public enum Types
        {
            Regexp,
            Keyword,
            Summary,
            Exception,
            Root,
            Regex = Regexp,
            Composite = Summary
        }

        public Types Type { get; set; }
        public Guid PatternId { get; set; }
        public List<Guid> ChildrenIds { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Validator { get; set; }
        private int PreCaptureSize { get; set; }
        private int PostCaptureSize { get; set; }
        public bool IgnoreCase { get; set; }
        public bool Distinct { get; set; }
        public long NumMatches { get; set; }
    }
}
