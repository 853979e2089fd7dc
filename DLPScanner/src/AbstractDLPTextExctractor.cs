/*
 * Base text extractor that holds the chunk, wrong-type and password callbacks and a chunk length
 * limit; Execute throws NotImplementedException here, so only subclasses that override it can run.
 */
namespace DLPScanner
{
    using System;

    public class AbstractDLPTextExctractor : ITextExtractor
    {
        public OnTextChunkHandler OnTextChunk { get; set; }
        public OnWrongDocumentTypeHandler OnWrongDocumentType { get; set; }
        public OnPasswordProtectedFileHandler OnPasswordProtectedFile { get; set; }

        // maximal chunk size to limit memory usage
        private int _chunkMaxLength = 1048576;
        /// <summary>
        /// Defaults to 1048576 (1024 × 1024); the setter stores any value without a range check.
        /// </summary>
        public int ChunkMaxLength
        {
            get { return _chunkMaxLength; }
            set { _chunkMaxLength = value; }
        }

        public virtual void Execute(string fileName, PerFilePerPatternStat perFilePerPatternStat)
        {
            throw new NotImplementedException();
        }
    }

}
