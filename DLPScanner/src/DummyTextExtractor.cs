/*
 * Produces random uppercase text instead of reading the file's contents. Execute reads only the
 * file's length through ZlpIOHelper. It then feeds OnTextChunk a series of random strings, each at
 * most ChunkSize long, whose lengths add up to that file length. All random letters come from one
 * shared Random instance, which is locked while each string is built.
 */
namespace DLPScanner
{
    using NLog;
    using System;
    using System.IO;
    using System.Text;
    using ZetaLongPaths;

    public class DummyTextExtractor : AbstractDLPTextExctractor
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// 1024 × 1024 = 1048576 characters per chunk; Execute uses this constant to slice the file
        /// length.
        /// </summary>
        public const long ChunkSize = 1L * 1024 * 1024;

        private static readonly Random random = new Random();

        private static string GetRandomString()
        {
            // Random is not thread-safe, so concurrent extractors serialise on the shared
            // instance.
            lock (random)
            {
                StringBuilder builder = new StringBuilder();
                // Length is 0 to 99, so an empty string is possible.
                var size = random.Next(100);
                for (int i = 0; i < size; i++)
                {
                    // 26 * NextDouble() lies in [0, 26), so adding 65 and flooring gives codes 65
                    // to 90, the letters A to Z.
                    char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                    builder.Append(ch);
                }
                return builder.ToString();
            }
        }

        private static string GetRandomString(long size)
        {
            lock (random)
            {
                StringBuilder builder = new StringBuilder();
                long i;
                for (i = 0; i < size; i++)
                {
                    char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                    builder.Append(ch);
                }
                return builder.ToString();
            }
        }

        private static string ReadAllText(string fileName)
        {
            return File.ReadAllText(fileName);
        }

        private static string GetStaticText()
        {
            return "dummy text extractor's hard-coded string";
        }

        public override void Execute(string fileName, PerFilePerPatternStat perFilePerPatternStat)
        {
            long fileSize = ZlpIOHelper.GetFileLength(fileName);

            long counter = 0;

            logger.Info("Execute: file {0}, size {1}", fileName, fileSize);

            long chunks = 0;

            // With no handler attached, no text is generated and the log reports 0 chunks.
            if (OnTextChunk != null)
            {
                while (counter < fileSize)
                {
                    // For a 2621440-byte file the chunks are 1048576, 1048576, then 524288, giving
                    // three calls; a zero-length file gives none.
                    long chunkSize = Math.Min(fileSize - counter, ChunkSize);
                    OnTextChunk(fileName, GetRandomString(chunkSize), perFilePerPatternStat);
                    counter += chunkSize;
                    chunks++;
                }
            }
            logger.Info("Execute: file {0}, done in {1} chunks", fileName, chunks);

        }
    }
}
