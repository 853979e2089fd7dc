// Stand-in for the RE2 wrapper re2_wrapper_cs (namespaces GRE2CS and re2dotnet) and the native RE2
// engine behind it, which are not served here: the members that the scanner calls, over
// System.Text.RegularExpressions.
using System;
using System.Text.RegularExpressions;

namespace re2dotnet
{
    /// <summary>The engine layer: one compiled expression and the text it is matched over.</summary>
    public class RE2
    {
        private readonly System.Text.RegularExpressions.Regex regex;

        /// <summary>UTF8, LATIN1 and PERL_CLASSES need nothing over .NET strings; DOT_NL lets '.' match '\n'.</summary>
        public RE2(string pattern, GRE2CS.RegexOption options)
        {
            RegexOptions o = RegexOptions.CultureInvariant;
            if ((options & GRE2CS.RegexOption.CASELESS) != 0)
                o |= RegexOptions.IgnoreCase;
            if ((options & GRE2CS.RegexOption.DOT_NL) != 0)
                o |= RegexOptions.Singleline;
            regex = new System.Text.RegularExpressions.Regex(pattern, o);
        }

        public System.Text.RegularExpressions.Match Match(string text, int start)
        {
            return regex.Match(text, start);
        }
    }
}

namespace GRE2CS
{
    [Flags]
    public enum RegexOption
    {
        UTF8 = 1,
        LATIN1 = 2,
        DOT_NL = 4,
        CASELESS = 8,
        PERL_CLASSES = 16
    }

    public class Regex
    {
        /// <summary>Characters of text kept before and after a match.</summary>
        public const int ContextSize = 20;

        private readonly re2dotnet.RE2 re;

        public Regex(string expression, RegexOption options)
        {
            re = new re2dotnet.RE2(expression, options);
        }

        public Match Execute(string text)
        {
            return new Match(text, re.Match(text, 0), re);
        }
    }

    public class Match
    {
        private readonly string text;
        private readonly System.Text.RegularExpressions.Match m;
        private readonly re2dotnet.RE2 re;

        internal Match(string text, System.Text.RegularExpressions.Match m, re2dotnet.RE2 re)
        {
            this.text = text;
            this.m = m;
            this.re = re;
            Groups = new Group[m.Groups.Count];
            for (int i = 0; i < m.Groups.Count; i++)
                Groups[i] = new Group(text, m.Groups[i]);
        }

        public bool Success { get { return m.Success; } }

        public Group[] Groups { get; private set; }

        /// <summary>The next match after this one; an empty match moves on one character.</summary>
        public Match NextMatch()
        {
            int next = m.Index + m.Length + (m.Length == 0 ? 1 : 0);
            if (next > text.Length)
                return new Match(text, System.Text.RegularExpressions.Match.Empty, re);
            return new Match(text, re.Match(text, next), re);
        }
    }

    public class Group
    {
        internal Group(string text, System.Text.RegularExpressions.Group g)
        {
            Value = g.Value;
            if (!g.Success)
                return;
            int pre = Math.Max(0, g.Index - Regex.ContextSize);
            int end = g.Index + g.Length;
            Prefix = text.Substring(pre, g.Index - pre);
            Suffix = text.Substring(end, Math.Min(Regex.ContextSize, text.Length - end));
        }

        public string Value { get; private set; }

        /// <summary>Up to 20 characters of text before the group.</summary>
        public string Prefix { get; private set; }

        /// <summary>Up to 20 characters of text after the group.</summary>
        public string Suffix { get; private set; }
    }
}
