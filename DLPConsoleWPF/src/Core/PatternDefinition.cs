/*
 * Defines a stored pattern record (table "Pattern") that the console edits and converts for the
 * scanner. Child patterns are kept in two forms: the unmapped _children list, and ChildrenIds, a
 * ';'-separated Guid string that is the only persisted form. AddChild and RemoveChild update both
 * forms and then push the pattern to DLPPatternsModel.Instance. After loading, RestoreChildren
 * must rebuild the list from ChildrenIds. ToScannerPatternDefinition reads the list, not the
 * string, to produce a DLPCommon.PatternDefinition.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DLPCommon;

namespace DLPConsoleWPF.Core
{
    [Table("Pattern")]
    public class PatternDefinition : INotifyPropertyChanged
    {
        /// <summary>
        /// Children are cloned recursively, and each copy gets a fresh Id from the default
        /// constructor because Id is not copied. ChildrenIds is therefore rebuilt from the copies'
        /// new ids. An empty child list gives null, and a null list keeps the source string as is.
        /// Parent is shared with the source, not cloned.
        /// </summary>
        public PatternDefinition Clone()
        {
            List<PatternDefinition> clonedChildren = Children == null ? null : Children.Select(c => c.Clone()).ToList();
            return new PatternDefinition
            {
                Name = Name,
                ChildrenIds = clonedChildren == null ? ChildrenIds :
                    (clonedChildren.Count == 0 ? null : string.Join(";", clonedChildren.Select(c => c.Id.ToString()).ToArray())),
                Expr = Expr,
                IsCaseInsensitive = IsCaseInsensitive,
                IsOnlyForUseInSummaries = IsOnlyForUseInSummaries,
                IsDistinct = IsDistinct,
                IsSystem = IsSystem,
                NumMatches = NumMatches,
                Validator = Validator,
                Type = Type,
                Parent = Parent,
                _children = clonedChildren
            };
        }

        /// <summary>
        /// Only Summary patterns start with an empty child list and the "And" expression. The other
        /// types leave _children null, so Children returns null until a child is added or restored.
        /// </summary>
        public PatternDefinition(Types type, string name) : this()
        {
            Type = (long)type;
            if (type == Types.Summary)
            {
                _children = new List<PatternDefinition>();
                Expr = "And";
            }

            Name = name;

            IsCaseInsensitive = true;
            IsDistinct = false;
        }

        /// <summary>
        /// Repeats the case and distinct defaults that the chained constructors already set.
        /// </summary>
        public PatternDefinition(Types type, string name, bool isSystem) : this(type, name)
        {
            IsSystem = isSystem;

            IsCaseInsensitive = true;
            IsDistinct = false;
        }

        /// <summary>
        /// The members take the numbers 0 to 3 in this order, and Type stores those numbers.
        /// </summary>
        public enum Types
        {
            Regexp,
            Keyword,
            Summary,
            Exception
        }

        /// <summary>
        /// The Types numbers as stored in Type, under the names the pattern lists use.
        /// </summary>
        public static class PatternType
        {
            public const long Regex = (long)Types.Regexp;
            public const long Keywords = (long)Types.Keyword;
            public const long Summary = (long)Types.Summary;
            public const long Exception = (long)Types.Exception;
        }

        /// <summary>
        /// Lists the validator names that can be chosen, currently only the Luhn validator from
        /// DLPCommon.
        /// </summary>
        public static string[] Validators = new[]{ DLPCommon.PatternDefinition.LuhnValidator };

        /// <summary>
        /// A new pattern needs one match by default.
        /// </summary>
        private long _numMatches = 1;

        public PatternDefinition()
        {
            // Each construction gets a new Guid, so ids stay unique unless a loader overwrites Id.
            Id = Guid.NewGuid();

            IsCaseInsensitive = true;
            IsDistinct = false;
        }

        [Key]
        public Guid Id { get; set; }

        [NotMapped]
        public PatternDefinition Parent { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only the Name setter raises this event. Other property changes are not reported to
        /// bindings.
        /// </summary>
        public void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private string _Name;
        public virtual string Name
        {
            get { return _Name; }
            set
            {
                // Assigning an equal string raises no notification.
                if (_Name != value)
                {
                    _Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public long Type { get; set; }
        public string Expr { get; set; }
        public string Validator { get; set; }
        public bool IsSystem { get; set; }
        public bool IsOnlyForUseInSummaries { get; set; }
        public bool IsCaseInsensitive { get; set; }
        public bool IsDistinct { get; set; }
        public virtual long NumMatches {
            get
            {
                return _numMatches;
            }
            set
            {
                _numMatches = value;
            }
        }

        public string ChildrenIds { get; set; }

        /// <summary>
        /// Null means the pattern has no child list, which differs from an empty list.
        /// </summary>
        private List<PatternDefinition> _children;
        [NotMapped]
        public ReadOnlyCollection<PatternDefinition> Children
        {
            get
            {
                if (_children == null)
                    return null;
                else
                    return _children.AsReadOnly();
            }
        }

        /// <summary>
        /// ChildrenIds holds ';'-separated Guids. Empty segments are skipped, ids not present in
        /// patterns are ignored and duplicates are added once. A malformed entry makes the Guid
        /// constructor throw. The children are rebuilt from ChildrenIds alone, so a reload after a
        /// rolled-back edit drops children added in it.
        /// </summary>
        public void RestoreChildren(List<PatternDefinition> patterns)
        {
            // The list is cleared in place. If no id matches, Children is empty rather than null
            // when a list already existed.
            if (_children != null)
                _children.Clear();
            if (ChildrenIds != null)
            {
                string[] strGuids = ChildrenIds.Split(';');

                foreach (string strGuid in strGuids)
                {
                    Guid childId;
                    if (strGuid == string.Empty)
                        continue;

                    childId = new Guid(strGuid);

                    // Only the first pattern with a matching Id is used.
                    PatternDefinition child = patterns.FirstOrDefault(child2 => child2.Id == childId);
                    if (child != null)
                    {
                        if (_children == null)
                        {
                            _children = new List<PatternDefinition>();
                        }
                        // The class does not override Equals, so this check compares references.
                        // It stops duplicate ids from adding the same instance twice.
                        if (!_children.Contains(child))
                        {
                            _children.Add(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// No duplicate check is made. Adding the same child twice appends its id twice, for
        /// example "a" then "a;a".
        /// </summary>
        public void AddChild(PatternDefinition patternDefinition)
        {
            if (_children == null)
            {
                _children = new List<PatternDefinition>();
            }
            _children.Add(patternDefinition);

            if (ChildrenIds == null)
            {
                ChildrenIds = patternDefinition.Id.ToString();
            }
            else
            {
                ChildrenIds = ChildrenIds + ";" + patternDefinition.Id.ToString();
            }

            // Persists the new ChildrenIds through the shared model after each addition.
            DLPPatternsModel.Instance.UpdatePatternDefinition(this);
        }

        public void RemoveChild(PatternDefinition patternDefinition)
        {
            if (_children != null)
            {
                // Removes only the first occurrence from the list.
                _children.Remove(patternDefinition);

                if (ChildrenIds != null)
                {
                    int index = ChildrenIds.IndexOf(patternDefinition.Id.ToString());
                    if (index != -1)
                    {
                        if (index == 0)
                        {
                            // At the start of the string, the id and its following ';' are cut.
                            // For a sole 36-character id, Math.Min limits the cut to 36, which
                            // leaves "" and then null. For "a;b", removing a leaves "b".
                            ChildrenIds = ChildrenIds.Remove(0, Math.Min(patternDefinition.Id.ToString().Length + 1, ChildrenIds.Length));
                        }
                        else
                        {
                            // Removes every ";id" occurrence. For example, "a;b;c" minus b gives
                            // "a;c".
                            ChildrenIds = ChildrenIds.Replace(";" + patternDefinition.Id.ToString(), "");
                        }

                        if (ChildrenIds == string.Empty)
                        {
                            ChildrenIds = null;
                        }
                    }
                }
            }

            // Runs even when there was no child list, so the pattern is saved either way.
            DLPPatternsModel.Instance.UpdatePatternDefinition(this);
        }

        public DLPCommon.PatternDefinition ToScannerPatternDefinition()
        {
            // Maps stored numbers 1, 0 and 2 to Keyword, Regexp and Summary. Any other value,
            // including out-of-range numbers, becomes Exception.
            var type = Type == 1 ? DLPCommon.PatternDefinition.Types.Keyword :
                        Type == 0 ? DLPCommon.PatternDefinition.Types.Regexp :
                        Type == 2 ? DLPCommon.PatternDefinition.Types.Summary :
                        DLPCommon.PatternDefinition.Types.Exception;
            List<Guid> childIds = null;
            // Ids come from the loaded Children list. If RestoreChildren has not run, the scanner
            // gets null children even when ChildrenIds is set.
            if (Children != null)
            {
                childIds = Children.Select(c => c.Id).ToList();
            }

            DLPCommon.PatternDefinition scannerDef = new DLPCommon.PatternDefinition
            {
                Name = Name,
                PatternId = Id,
                Type = type,
                Value = Expr,
                ChildrenIds = childIds,
                IgnoreCase = IsCaseInsensitive,
                Distinct = IsDistinct,
                NumMatches = NumMatches,
                Validator = Validator
            };

            return scannerDef;
        }
    }
}
