/*
 * Tests PatternMatcher and RegexPatternFactory on one fixed text with regex, keyword,
 * Luhn-validated and composite definitions, under the dotnet, pcre and re2 engine names. Matcher
 * overrides the shared ProgramOptions engine defaults only while a matcher is built, then restores
 * them, so each matcher keeps the engine it was built with. Found flattens every returned item to
 * its matched string. The summary test resets the summaries, feeds each match group to
 * NotifyPatternsMatched, then reads a hit count. The last test checks that the scanner RPC refuses
 * cyclic composites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLPCommon;
using DLPScanner;
using DLPScanner.Patterns;
using Xunit;
using Types = DLPCommon.PatternDefinition.Types;

namespace DLP.Tests
{
    /// <summary>
    /// The scanner's pattern kinds through PatternMatcher, over a text chunk as a scan task hands it
    /// on. ProgramOptions.Instance is shared with the scanner tests, so these run in their collection.
    /// </summary>
    [Collection("Scanner")]
    public class PatternTests
    {
        /// <summary>
        /// The text has non-ASCII letters and an emoji, so context lengths count real UTF-16 units.
        /// It also has one card number that passes the Luhn check and one, ending 1112, that fails
        /// it.
        /// </summary>
        const string Text = "Grüße 😀 an Jürgen: MAIL anna.smith@example.com, Karte 4111 1111 1111 1111, " +
                            "falsch 4111 1111 1111 1112; CONFIDENTIAL, unconfidential.";
        /// <summary>
        /// Sixteen digits, each of the first fifteen optionally followed by a space or hyphen,
        /// between word boundaries, so both numbers in Text match.
        /// </summary>
        const string Card = @"\b(?:\d[ -]?){15}\d\b";

        static PatternDefinition Def(Types type, string value, string validator = null)
        {
            // Each definition gets a fresh Guid, so two definitions built from the same value
            // still have distinct ids.
            return new PatternDefinition { PatternId = Guid.NewGuid(), Type = type, Name = type.ToString(), Value = value, Validator = validator, IgnoreCase = true, NumMatches = 1 };
        }

        static PatternDefinition Summary(string type, params PatternDefinition[] children)
        {
            // A composite stores its kind, "And" or "Or", in Value.
            var s = Def(Types.Composite, type);
            s.ChildrenIds = children.Select(c => c.PatternId).ToList();
            return s;
        }

        static PatternMatcher Matcher(string engine, int useRegexForKeywords, params PatternDefinition[] defs)
        {
            var o = ProgramOptions.Instance;
            // The old values are saved because the instance is shared, and the finally block
            // restores them even if construction throws.
            string e = o.DefaultRegexEngine, k = o.DefaultRegexEngineForKeywords;
            int u = o.DefaultUseRegexForKeywords;
            o.DefaultRegexEngine = o.DefaultRegexEngineForKeywords = engine;
            o.DefaultUseRegexForKeywords = useRegexForKeywords;
            try { return new PatternMatcher(defs.ToList()); }
            finally { o.DefaultRegexEngine = e; o.DefaultRegexEngineForKeywords = k; o.DefaultUseRegexForKeywords = u; }
        }

        static List<string> Found(PatternMatcher m, string text, PerFilePerPatternStat file = null, ScanStatistics stats = null)
        {
            // A null file or stats argument becomes a fresh object, so nothing is cut off or
            // skipped.
            return m.GetAllMatches(text, file ?? new PerFilePerPatternStat(), stats ?? new ScanStatistics())
                    .SelectMany(p => p.Items).Select(i => i.Match).ToList();
        }

        [Theory]
        [InlineData("dotnet")]
        [InlineData("pcre")]
        [InlineData("re2")]
        public void RegexFindsMatchesIgnoringCaseWithTwentyCharsOfContext(string engine)
        {
            var m = Matcher(engine, 1, Def(Types.Regex, @"[a-z.]+@[a-z]+\.COM"))
                .GetAllMatches(Text, new PerFilePerPatternStat(), new ScanStatistics()).Single().Items.Single();
            // Both contexts are 20 UTF-16 units. The emoji counts as two units, so the prefix
            // starts at the space after "Grüße".
            Assert.Equal(new[] { " 😀 an Jürgen: MAIL ", "anna.smith@example.com", ", Karte 4111 1111 11" }, new[] { m.Prefix, m.Match, m.Suffix });
        }

        [Theory]
        [InlineData("dotnet", 1)]
        [InlineData("pcre", 1)]
        [InlineData("re2", 1)]
        [InlineData("re2", 0)]
        public void KeywordsMatchWholeWordsIgnoringCase(string engine, int useRegex)
        {
            // "confidential" must not match inside "unconfidential". "Karte 4" is followed by
            // "111" in Text, so it has no word boundary. "4111.1111" stays unmatched, which shows
            // the dot is taken literally, not as any character.
            var found = Found(Matcher(engine, useRegex, Def(Types.Keyword, "confidential, Grüße, Karte 4, 4111.1111")), Text);
            // Sorted with an ordinal comparer, so the assertion does not depend on the order each
            // engine returns hits.
            Assert.Equal(new[] { "CONFIDENTIAL", "Grüße" }, found.OrderBy(s => s, StringComparer.Ordinal));
        }

        [Fact]
        public void AKeywordThatIsALoneQuoteDoesNotStopTheOthers()
        {
            Assert.Equal(new[] { "CONFIDENTIAL" }, Found(Matcher("re2", 0, Def(Types.Keyword, "confidential, \"")), Text));
        }

        [Fact]
        public void LuhnDropsNumbersThatFailTheCheck()
        {
            // Without a validator both numbers match. LuhnValidator keeps only the one that
            // passes.
            Assert.Equal(2, Found(Matcher("pcre", 1, Def(Types.Regex, Card)), Text).Count);
            Assert.Equal(new[] { "4111 1111 1111 1111" }, Found(Matcher("pcre", 1, Def(Types.Regex, Card, PatternDefinition.LuhnValidator)), Text));
        }

        [Theory]
        [InlineData("dotnet")]
        [InlineData("pcre")]
        [InlineData("re2")]
        public void NegateExpressionDropsTheMatchesItHits(string engine)
        {
            // The negate expression "1112$" is checked against each match, so the number ending in
            // 1112 is dropped. The engine name is passed directly here, not through
            // ProgramOptions.
            var p = RegexPatternFactory.CreateRegexPattern(new RegExDefinition("card", Card, "1112$", false), Guid.NewGuid(), 1, engine);
            Assert.Equal(new[] { "4111 1111 1111 1111" }, p.Match(Text, 0).Select(m => m.Match));
        }

        [Fact]
        public void SummariesComeAfterTheirChildrenAndAndNeedsEveryChild()
        {
            var mail = Def(Types.Regex, @"[a-z.]+@[a-z.]+");
            var card = Def(Types.Regex, Card);
            var inner = Summary("Or", mail);
            var outer = Summary("And", inner, card);
            // Definitions are given in any order. Summaries lists children before parents and ends
            // with the root summary.
            var matcher = Matcher("pcre", 1, outer, mail, inner, card);
            Assert.Equal(new[] { inner.PatternId, outer.PatternId, PatternDefinition.RootPatternGuid }, matcher.Summaries.Select(s => s.DefinitionId));

            Func<string, int> hits = text =>
            {
                // The matcher is reused between calls, so counts are cleared first.
                matcher.Summaries.ForEach(s => s.Reset());
                foreach (var m in matcher.GetAllMatches(text, new PerFilePerPatternStat(), new ScanStatistics()))
                    m.Pattern.NotifyPatternsMatched(m.Items);
                // Index 1 is outer, the And.
                return matcher.Summaries[1].CurrentHitCount;
            };
            // Text gives one mail hit and two card hits, and the And reports 3.
            Assert.Equal(3, hits(Text));
            // The mail matches but no card does, so the And reports 0.
            Assert.Equal(0, hits("only anna.smith@example.com here"));
        }

        [Fact]
        public void PatternsCutOffForTheFileOrSkippedForTheScanAreNotRun()
        {
            var def = Def(Types.Regex, Card);
            var matcher = Matcher("pcre", 1, def);
            var file = new PerFilePerPatternStat();
            // A file stat marked CutOff for the pattern makes the matcher skip it.
            file.AddHitsCount(matcher.Patterns[0], 2).CutOff = true;
            Assert.Empty(Found(matcher, Text, file));
            var stats = new ScanStatistics();
            stats.SetSkip(def.PatternId, true);
            Assert.Empty(Found(matcher, Text, null, stats));
            // With fresh stats both numbers are found again, so the matcher keeps no cut-off state
            // of its own.
            Assert.Equal(2, Found(matcher, Text).Count);
        }

        [Fact]
        public void CyclicSummariesAreRefusedBeforeAnyScanStarts()
        {
            var a = Summary("Or");
            var b = Summary("Or", a);
            // Adding b to a's children after b was built makes a and b list each other.
            a.ChildrenIds.Add(b.PatternId);
            // The directory does not exist, yet the error names the cycle, so the cycle check runs
            // first.
            var answer = new ScannerRpc().StartScanning(new ScanId(Guid.NewGuid(), "cyclic"), "/nonexistent", new List<PatternDefinition> { a, b }, null, null, null);
            Assert.Equal(Errors.ExecutionError, answer.Error);
            Assert.StartsWith("Cycle detected", answer.Message);
        }
    }
}
