/*
 * Empty base grouping the regex-backed text pattern types.
 */
namespace DLPScanner.Patterns
{
    public class AbstractRegExpPattern : AbstractTextPattern
    {
        public AbstractRegExpPattern()
        {
        }
    }
}
