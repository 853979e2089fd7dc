using System;
using System.Data.Common;
using System.IO;
using System.Reflection;
using CommandLine;
using DLPConsoleWPF;
using DLPConsoleWPF.Core;
using Xunit;

namespace DLP.Tests
{
    /// <summary>
    /// The console's start as far as it runs without WPF: its command line (App.Main and the
    /// hand-over from a second start parse it so) and the database password Login sets and checks.
    /// </summary>
    public class ConsoleStartTests
    {
        [Fact]
        public void CommandLineFillsTheOptionsAndRefusesAnUnknownOne()
        {
            var options = new ProgramOptions();
            Assert.True(new CommandLineParser().ParseArguments(
                new[] { "--nosplash", "--noisys", "--defaultregexengine", "re2", "--scans", "Weekly", "Daily" }, options));
            Assert.True(options.NoSplash && options.NoWelroBex && options.StoreScanData);
            Assert.Equal("re2", options.DefaultRegexEngine);
            Assert.Equal(1, options.DefaultUseRegexForKeywords);
            Assert.Equal(new[] { "Weekly", "Daily" }, options.Scans);
            Assert.False(new CommandLineParser().ParseArguments(new[] { "--scan", "Weekly" }, new ProgramOptions()));
        }

        /// <summary>
        /// Every connection of the console's database comes from DLPDbContext.CreateConnection: the
        /// first start runs the creation script with the password it set, later starts give it.
        /// </summary>
        [Fact]
        public void DatabaseKeepsThePasswordOfTheFirstStartAndRefusesAnother()
        {
            var create = typeof(DLPDbContext).GetMethod("CreateConnection", BindingFlags.NonPublic | BindingFlags.Static);
            var script = (string)typeof(DLPDbContext).Assembly.GetType("DLPConsoleWPF.DB.Resource")
                .GetProperty("create", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Func<string, string, object> run = (password, sql) =>
            {
                DLPDbContext.Password = password;
                using (var connection = (DbConnection)create.Invoke(null, null))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = sql;
                    return command.ExecuteScalar();
                }
            };
            File.Delete(DLPDbContext.DLPDbName);
            try
            {
                run("first pw", script);
                Assert.Equal(0L, run("first pw", "SELECT count(*) FROM Pattern"));
                Assert.Throws<UnauthorizedAccessException>(() => run("other pw", "SELECT count(*) FROM Pattern"));
                Assert.Equal(1L, run("first pw", "SELECT count(*) FROM DbPassword"));
            }
            finally
            {
                DLPDbContext.Password = null;
                File.Delete(DLPDbContext.DLPDbName);
            }
        }
    }
}
