/*
 * Holds a named regular expression, an optional negate expression and a case-insensitivity flag,
 * all readable and writable through properties. The three-argument constructor leaves
 * NegateExpression null. ToString returns the name, so lists of definitions display by name. The
 * class is marked Serializable, so its field values can be written out through .NET serialization.
 */
namespace DLPScanner.Patterns
{
    using System;
    using re2dotnet;
    using DLPCommon;

    [Serializable]
    public class RegExDefinition
    {
        private string name;
        private string regexpression;
        private string negateexpression;

        private bool ignoreCase;

        public RegExDefinition(string Name, string RegExpression, bool IgnoreCase)
        {
            this.name = Name;
            this.regexpression = RegExpression;
            this.ignoreCase = IgnoreCase;
        }

        public RegExDefinition(string Name, string RegExpression, string NegateExpression, bool IgnoreCase)
        {
            this.name = Name;
            this.regexpression = RegExpression;
            this.negateexpression = NegateExpression;
            this.ignoreCase = IgnoreCase;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string RegExpression
        {
            get { return regexpression; }
            set { regexpression = value; }
        }

        public string NegateExpression
        {
            get { return negateexpression; }
            set { negateexpression = value; }
        }

        public bool IgnoreCase
        {
            get { return ignoreCase; }
            set { ignoreCase = value; }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
