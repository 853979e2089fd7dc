/*
 * Holds the process's command-line settings in one shared instance whose properties the
 * CommandLine library fills from the Option attributes. Each attribute gives an optional short
 * flag, a long flag and a default that is used when the flag is absent. The constructor is
 * private, so Instance is the only object, and parsing into it and reading from it elsewhere share
 * the same values.
 */
using CommandLine;

namespace DLPScanner
{
    public class ProgramOptions
    {
        /// <summary>
        /// Created eagerly by the static initializer, so Instance never returns null.
        /// </summary>
        private static ProgramOptions _instance = new ProgramOptions();

        private ProgramOptions()
        {
        }

        public static ProgramOptions Instance
        {
            get { return _instance; }
        }

        [Option("m", "mode", DefaultValue = "rpc")]
        public string Mode { get; set; }

        /// <summary>
        /// Collects the values given after --pathlist into an array; no default is declared, so the
        /// property keeps its initial null when the flag is absent.
        /// </summary>
        [OptionArray(null, "pathlist")]
        public string[] PathList { get; set; }

        [Option("p", "port", DefaultValue = 3334)]
        public int Port { get; set; }

        /// <summary>
        /// Boolean options without a DefaultValue act as switches: passing the flag sets them to
        /// true, and otherwise they stay false.
        /// </summary>
        [Option("t", "notimer")]
        public bool NoStopTimer { get; set; }

        [Option("s", "nosqlite")]
        public bool NoSQLite { get; set; }

        [Option("c", "console")]
        public bool ShowConsole { get; set; }

        [Option(null, "shq", DefaultValue = -1)]
        public int ScannerHostQueue { get; set; }

        [Option(null, "stq", DefaultValue = -1)]
        public int ScannerTotalQueue { get; set; }

        [Option(null, "noisys", DefaultValue = false)]
        public bool NoWelroBex { get; set; }

        [Option(null, "subdocuments", DefaultValue = false)]
        public bool SubDocuments { get; set; }

        /// <summary>
        /// DbKey, RegexDefsFile and KeywordDefsFile default to null, so code that reads them has to
        /// handle their absence.
        /// </summary>
        [Option(null, "dbkey", DefaultValue = null)]
        public string DbKey { get; set; }

        [Option(null, "noscandata", DefaultValue = false)]
        public bool NoScanData { get; set; }

        [Option(null, "defaultregexengine", DefaultValue = "pcre")]
        public string DefaultRegexEngine { get; set; }

        [Option(null, "defaultuseregexforkeywords", DefaultValue = 1)]
        public int DefaultUseRegexForKeywords { get; set; }

        [Option(null, "defaultregexengineforkeywords", DefaultValue = "re2")]
        public string DefaultRegexEngineForKeywords { get; set; }

        [Option(null, "regexdefsfile", DefaultValue = null)]
        public string RegexDefsFile { get; set; }

        [Option(null, "keyworddefsfile", DefaultValue = null)]
        public string KeywordDefsFile { get; set; }

        [Option(null, "slowfiletimeout", DefaultValue = 10)]
        public int SlowFileTimeout { get; set; }

        [Option(null, "checkofflinetimeout", DefaultValue = -1)]
        public int CheckOfflineTimeout { get; set; }

        [Option(null, "checkaccessdeniedtimeout", DefaultValue = -1)]
        public int CheckAccessDeniedTimeout { get; set; }

        [Option(null, "notcp", DefaultValue = false)]
        public bool NoTcp { get; set; }
    }
}
