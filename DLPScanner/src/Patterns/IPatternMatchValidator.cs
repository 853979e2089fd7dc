namespace DLPScanner.Patterns
{
    /// <summary>
    /// Used to validate a pattern result, for example validating a MOD10 number, if the pattern has this mechanism it will only return results that were validated
    /// </summary>
    public interface IPatternMatchValidator
    {
        /// <summary>
        /// Validates a pattern result
        /// </summary>
        /// <param name="match"><see cref="PatternMatch"/> to validate</param>
        /// <returns><c>True</c> if the match was successfully validated</returns>
        bool Validate(PatternMatch match);
    }
}
