namespace DLPScanner
{
    /// <summary>
    /// Values of the --defaultuseregexforkeywords option (an int): 0 never uses the regex engine
    /// for keyword patterns, any other value does.
    /// </summary>
    public static class DefaultUseRegexForKeywordsEnum
    {
        public const int Never = 0;
    }
}
