using System.Collections.Generic;

namespace DLPScanner
{
    /// <summary>
    /// Used to create a text extractor and implemented as a singleton
    /// </summary>
    public class TextExtractorFactory
    {
        /// <summary>
        /// The instance is created eagerly by the static initializer, and the private constructor
        /// blocks any other instances. NoWelrobex is shared by every caller of Instance.
        /// </summary>
        private static readonly TextExtractorFactory _instance = new TextExtractorFactory();

        private TextExtractorFactory()
        {
        }

        /// <summary>
        /// Returns the singleton instance
        /// </summary>
        public static TextExtractorFactory Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Indicates whether to disable WELROBEX usage
        /// </summary>
        public bool NoWelrobex { get; set; }

        /// <summary>
        /// Used to create the text extractor
        /// </summary>
        /// <param name="excludeExtensions"><see cref="List{T}"/> of extensions to exclude (ignore)</param>
        /// <param name="additionalDocumentCategories"><see cref="Dictionary{TKey,TValue}"/> of additional document categories</param>
        /// <returns><see cref="ITextExtractor"/> instance</returns>
        public ITextExtractor CreateTextExtractor(List<string> excludeExtensions, Dictionary<string, List<string>> additionalDocumentCategories)
        {
            // NoWelrobex decides which engine is used, so it must be set before any extractor is
            // created. Every call returns a new extractor, and the dummy ignores the exclusion and
            // category arguments.
            if (NoWelrobex)
            {
                return new DummyTextExtractor();
            }
            return new TextExtractor(excludeExtensions, additionalDocumentCategories);
        }
    }
}
