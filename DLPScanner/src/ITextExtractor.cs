namespace DLPScanner
{
    /// <summary>
    /// Used to extract text from files using different engines, adding your own engine
    /// requires to implement this interface
    /// </summary>
    public interface ITextExtractor
    {
        /// <summary>
        /// Gets or sets the text extraction buffer size up to 100MB.
        /// Increasing this value will cause the extractor to send bigger chunks of text allowing the pattern inspectors
        /// to catch more patterns, set this to the size of the file you are able to process in one push and it will do 
        /// its best to store up to that value before calling <see cref="OnTextChunkHandler"/>
        /// </summary>
        int ChunkMaxLength { get; set; }

        /// <summary>
        /// Attempt to extract text from this file
        /// </summary>
        /// <param name="fileName">Path to the file</param>
        /// <param name="perFilePerPatternStat"><see cref="PerFilePerPatternStat"/> instance</param>
        void Execute(string fileName, PerFilePerPatternStat perFilePerPatternStat);

        /// <summary>
        /// Gets or sets the text extraction result handler <see cref="OnTextChunkHandler"/>
        /// </summary>
        OnTextChunkHandler OnTextChunk { get; set; }

        /// <summary>
        /// Gets or sets the wrong document type handler <see cref="OnWrongDocumentTypeHandler"/>
        /// </summary>
        OnWrongDocumentTypeHandler OnWrongDocumentType { get; set; }

        /// <summary>
        /// Gets or sets the password protected file handler <see cref="OnPasswordProtectedFileHandler"/>
        /// </summary>
        OnPasswordProtectedFileHandler OnPasswordProtectedFile { get; set; }
    }

    /// <summary>
    /// Called when text is successfully extracted and ready for processing
    /// </summary>
    /// <param name="fileName">Path to the file</param>
    /// <param name="chunk">Extracted text</param>
    /// <param name="perFilePerPatternStat"><see cref="PerFilePerPatternStat"/> instance</param>
    public delegate void OnTextChunkHandler(string fileName, string chunk, PerFilePerPatternStat perFilePerPatternStat);

    /// <summary>
    /// Called when the file to process is of another document type, for example: "7Z" instead of ZIP
    /// </summary>
    /// <param name="fileName">Path to the file</param>
    /// <param name="realDocumentType">The actual document type</param>
    public delegate void OnWrongDocumentTypeHandler(string fileName, string realDocumentType);

    /// <summary>
    /// Called when the file is password protected
    /// </summary>
    /// <param name="fileName">Path to the file</param>
    public delegate void OnPasswordProtectedFileHandler(string fileName);
}
