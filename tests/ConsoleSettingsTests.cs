using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Screens.ScanSettings;
using Xunit;
using ScannerDefinition = DLPCommon.PatternDefinition;

namespace DLP.Tests
{
    /// <summary>
    /// What the console's settings dialog stores, through the parts that load without WPF.
    /// </summary>
    public class ConsoleSettingsTests
    {
        /// <summary>
        /// The scan defaults page keeps its categories and ignored extensions in files beside the
        /// program (LocalStoredConfig is internal: reached by reflection); the profiler reads the
        /// categories back as DocumentCategory.
        /// </summary>
        [Fact]
        public void FileTypesAndIgnoredExtensionsRoundTripThroughTheirFiles()
        {
            var type = typeof(PatternDefinition).Assembly.GetType("DLPConsoleWPF.Common.LocalStoredConfig");
            var config = type.GetProperty("Instance").GetValue(null);
            Func<string, List<string>> list = name => (List<string>)type.GetProperty(name).GetValue(config);
            var dir = (string)type.GetMethod("GetSelfPath").Invoke(config, null);
            var files = new[] { "docCategories.lst", "excludeFiles.lst" }.Select(f => string.Format(@"{0}\{1}", dir, f)).ToList();
            // The lists shipped beside the program: a .docx file falls in a category, an .exe is ignored.
            Func<string, IEnumerable<string>> shipped = f => File.ReadAllLines(Path.Combine(dir, f)).Where(l => !l.StartsWith("@"));
            Assert.Equal("Documents", DocumentCategory.FromSettings(shipped("docCategories.lst")).Single(c => c.Extensions.Contains(".docx")).Name);
            Assert.Contains("*.exe", shipped("excludeFiles.lst"));
            try
            {
                list("Categories").Clear();
                list("Categories").Add("07:1:Docs,*.doc,*.pdf,");
                list("Categories").Add("03:0:Bürobriefe,*.eml,");
                list("ExcludeExtensions").Clear();
                list("ExcludeExtensions").Add("*.tmp");
                type.GetMethod("Save").Invoke(config, null);

                // Cancel reads both files again and leaves nothing pending.
                list("Categories").Add("05:0:Lost,*.x,");
                type.GetMethod("CancelChanges").Invoke(config, null);
                Assert.False((bool)type.GetProperty("IsChanged").GetValue(config));
                Assert.Equal(new[] { "07:1:Docs,*.doc,*.pdf,", "03:0:Bürobriefe,*.eml," }, list("Categories"));
                Assert.Equal(new[] { "*.tmp" }, list("ExcludeExtensions"));
                Assert.StartsWith("@", File.ReadAllLines(files[0])[0]);

                var docs = DocumentCategory.FromSettings(list("Categories")).First();
                Assert.Equal("Docs", docs.Name);
                Assert.Equal(7, docs.RiskLevel);
                Assert.True(docs.TypicalScan);
                Assert.Equal(new[] { ".doc", ".pdf" }, docs.Extensions);
            }
            finally
            {
                files.ForEach(File.Delete);
                type.GetMethod("CancelChanges").Invoke(config, null);
            }
        }

        /// <summary>
        /// The scan defaults page's criteria tree (no scan attached): the checks it is given, of
        /// user and system criteria, outlive the rebuilds its two lists make on each read.
        /// </summary>
        [Fact]
        public void DefaultCriteriaSelectionSurvivesTheTreesRebuilds()
        {
            var model = DLPPatternsModel.Instance;
            var mine = new[] { new PatternDefinition(PatternDefinition.Types.Regexp, "m1"), new PatternDefinition(PatternDefinition.Types.Keyword, "m2") };
            var system = new[] { new PatternDefinition(PatternDefinition.Types.Regexp, "s1", true), new PatternDefinition(PatternDefinition.Types.Regexp, "s2", true) };
            model.CustomPatterns.AddRange(mine);
            model.SystemPatterns.AddRange(system);
            try
            {
                var tree = new ScanSettingsPatternsViewModel();
                Assert.NotNull(tree.MyCriteria);
                Assert.NotNull(tree.SystemCriteria);
                tree.SelectByGuids(new List<Guid> { mine[1].Id, system[0].Id });

                // What the view's bindings read, in their order, each time it is shown.
                Assert.NotNull(tree.MyCriteria);
                Assert.NotNull(tree.SystemCriteria);
                Assert.Equal(new[] { mine[1].Id, system[0].Id }, tree.GetSelectedPatterns());
            }
            finally
            {
                model.CustomPatterns.RemoveAll(p => mine.Contains(p));
                model.SystemPatterns.RemoveAll(p => system.Contains(p));
            }
        }

        /// <summary>
        /// A criteria as the scanner gets it: stored type numbers, options, and a summary's
        /// children by id.
        /// </summary>
        [Fact]
        public void CriteriaConvertToTheScannersDefinitions()
        {
            var cards = new PatternDefinition(PatternDefinition.Types.Keyword, "cards")
            {
                Expr = "visa, amex", Validator = ScannerDefinition.LuhnValidator, IsCaseInsensitive = false, IsDistinct = true, NumMatches = 2
            };
            var mail = new PatternDefinition(PatternDefinition.Types.Regexp, "mail") { Expr = @"\w+@\w+" };
            var both = new PatternDefinition(PatternDefinition.Types.Summary, "both");
            both.AddChild(cards);
            both.AddChild(mail);

            var k = cards.ToScannerPatternDefinition();
            Assert.Equal(ScannerDefinition.Types.Keyword, k.Type);
            Assert.Equal(cards.Id, k.PatternId);
            Assert.Equal("visa, amex", k.Value);
            Assert.Equal(ScannerDefinition.LuhnValidator, k.Validator);
            Assert.False(k.IgnoreCase);
            Assert.True(k.Distinct);
            Assert.Equal(2, k.NumMatches);
            Assert.Null(k.ChildrenIds);
            Assert.Equal(ScannerDefinition.Types.Regexp, mail.ToScannerPatternDefinition().Type);

            var s = both.ToScannerPatternDefinition();
            Assert.Equal(ScannerDefinition.Types.Summary, s.Type);
            Assert.Equal("And", s.Value);
            Assert.Equal(new[] { cards.Id, mail.Id }, s.ChildrenIds);

            var exception = new PatternDefinition(PatternDefinition.Types.Exception, "test data");
            Assert.Equal(ScannerDefinition.Types.Exception, exception.ToScannerPatternDefinition().Type);
        }

        /// <summary>
        /// Editing a summary's children keeps ChildrenIds, what the database stores, in step; loading
        /// (and reloading after a cancelled edit) rebuilds the children from it alone.
        /// </summary>
        [Fact]
        public void SummaryChildrenFollowChildrenIds()
        {
            var a = new PatternDefinition(PatternDefinition.Types.Regexp, "a");
            var b = new PatternDefinition(PatternDefinition.Types.Regexp, "b");
            var c = new PatternDefinition(PatternDefinition.Types.Regexp, "c");
            var all = new List<PatternDefinition> { a, b, c };
            var summary = new PatternDefinition(PatternDefinition.Types.Summary, "s");
            all.ForEach(summary.AddChild);
            Assert.Equal(string.Join(";", a.Id, b.Id, c.Id), summary.ChildrenIds);

            summary.RemoveChild(b);
            Assert.Equal(a.Id + ";" + c.Id, summary.ChildrenIds);
            summary.RemoveChild(a);
            Assert.Equal(c.Id.ToString(), summary.ChildrenIds);
            summary.RemoveChild(c);
            Assert.Null(summary.ChildrenIds);
            summary.AddChild(b);
            Assert.Equal(b.Id.ToString(), summary.ChildrenIds);

            var stored = new PatternDefinition { Type = PatternDefinition.PatternType.Summary, ChildrenIds = b.Id + ";;" + Guid.NewGuid() + ";" + b.Id };
            stored.RestoreChildren(all);
            Assert.Equal(new[] { b }, stored.Children);

            // A child added in a cancelled dialog: its id is rolled back, the reload drops it.
            stored.AddChild(c);
            stored.ChildrenIds = b.Id.ToString();
            stored.RestoreChildren(all);
            Assert.Equal(new[] { b }, stored.Children);
        }
    }
}
