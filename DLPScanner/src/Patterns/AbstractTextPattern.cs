/*
 * Base for text patterns. Subclasses override Match to find hits in a text chunk. Validate defers
 * to an optional validator. NotifyPatternsMatched hands found matches, tagged with DefinitionId,
 * to the subscribers of OnPatternMatched. The event has custom add and remove accessors that swap
 * the backing delegate with a compare-exchange loop, so concurrent subscriptions are not lost.
 */
namespace DLPScanner.Patterns
{
    using NLog;
    using System;
    using System.Collections.Generic;

    public class AbstractTextPattern : AbstractPattern
    {
        public delegate void OnPatternMatchedHander(Guid patternDefinitionId, List<PatternMatch> matches);

        private OnPatternMatchedHander OnPatternMatchedHandler;

        public event OnPatternMatchedHander OnPatternMatched
        {
            add
            {
                OnPatternMatchedHander initialHandler = OnPatternMatchedHandler;
                OnPatternMatchedHander computedHandler;

                // The CompareExchange stores newHandler only if the field still equals
                // computedHandler; if another thread changed it in between, the returned value
                // differs and the loop retries with that fresh value.
                do
                {
                    computedHandler = initialHandler;
                    OnPatternMatchedHander newHandler = (OnPatternMatchedHander)Delegate.Combine(computedHandler, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange<OnPatternMatchedHander>(ref OnPatternMatchedHandler, newHandler, computedHandler);
                } while (initialHandler != computedHandler);
            }
            remove
            {
                OnPatternMatchedHander initialHandler = OnPatternMatchedHandler;
                OnPatternMatchedHander computedHandler;

                do
                {
                    computedHandler = initialHandler;
                    // Removing a handler that was never added leaves the invocation list
                    // unchanged.
                    OnPatternMatchedHander newHandler = (OnPatternMatchedHander)Delegate.Remove(computedHandler, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange<OnPatternMatchedHander>(ref OnPatternMatchedHandler, newHandler, computedHandler);
                } while (initialHandler != computedHandler);
            }
        }

        public void NotifyPatternsMatched(List<PatternMatch> matches)
        {
            // With no subscribers the matches are simply discarded.
            if (OnPatternMatchedHandler != null)
                OnPatternMatchedHandler(DefinitionId, matches);
        }

        // size of pretext/posttext matches
        private int _preCaptureSize = 20, _postCaptureSize = 20;

        /// <summary>
        /// Context length captured before a match; defaults to 20, with no range check on set.
        /// </summary>
        public int PreCaptureSize
        {
            get
            { return _preCaptureSize; }
            set
            { _preCaptureSize = value; }
        }

        /// <summary>
        /// Context length captured after a match; defaults to 20.
        /// </summary>
        public int PostCaptureSize
        {
            get
            { return _postCaptureSize; }
            set
            { _postCaptureSize = value; }
        }

        /// <summary>
        /// Number of validate matches
        /// </summary>
        public long NumMatches { get; set; }

        /// <summary>
        /// Method must be implemented by subclasses
        /// </summary>
        [CLSCompliant(false)]
        public virtual List<PatternMatch> Match(string chunk, ulong MaxHits)
        {
            // The base version always throws, so a pattern that does not override Match cannot
            // scan.
            throw new Exception("Method must be implemented by subclasses");
        }

        /// <summary>
        /// Validates the specified match at the index.
        /// </summary>
        /// <returns>True on success; otherwise, false.</returns>
        public virtual bool Validate(PatternMatch match)
        {
            // When no validator is set, every match is accepted.
            return Validator == null || Validator.Validate(match);
        }

        private IPatternMatchValidator _validator;
        public virtual IPatternMatchValidator Validator
        {
            get
            { return _validator; }
            set
            { _validator = value; }
        }
    }
}
