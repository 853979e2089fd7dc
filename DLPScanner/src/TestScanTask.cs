/*
 * Scan task that walks a directory tree and runs text extraction on each file without any pattern
 * matching. It counts processed files in the progress. Pause and shutdown are checked before each
 * file and each text chunk; shutdown aborts by throwing, which ends the task as Stopped.
 */
using System;
using System.Threading;
using DLPCommon;
using DLPScanner.Patterns;
using NLog;
using ZetaLongPaths;

namespace DLPScanner
{
  public class TestScanTask : AbstractScanTask
  {
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    private string _path;

    public TestScanTask(string path)
    {
      _path = path;
    }


    protected override void Execute()
    {
      try
      {
        CurrentStatus = Status.Running;

        var extractor = new TextExtractor();

        extractor.OnTextChunk = (file, chunk, stat) =>
        {
          // Blocks while the pause event is reset, then polls shutdown with a zero timeout so the
          // check never waits.
          PauseEvent.WaitOne(Timeout.Infinite);

          if (ShutdownEvent.WaitOne(0))
            throw new TextExtractorAbortedException(file);
        };


        var walker = new FSTreeWalker
        {
          OnFile = fileInfo =>
          {
            PauseEvent.WaitOne(Timeout.Infinite);

            if (ShutdownEvent.WaitOne(0))
              throw new FSTreeWalkerAbortedException(fileInfo.Name);

            _currentProgress.ProcessedObjects++;

            extractor.Execute(fileInfo.FullName, null);
           
          }
        };

        walker.Execute(_path);
  
        // A complete walk ends in Waiting, not Stopped.
        CurrentStatus = Status.Waiting;
      }
      catch (FSTreeWalkerAbortedException e)
      {
        logger.Info(String.Format("FSTreeWalker has been aborted on object: {0}", e.Message));
        CurrentStatus = Status.Stopped;
      }
      catch (TextExtractorAbortedException e)
      {
        logger.Info(String.Format("TextExtractor has been aborted on object: {0}", e.Message));
        CurrentStatus = Status.Stopped;
      }
      catch(Exception e)
      {
        logger.Info(String.Format("TextExtractor has been aborted on error: {0}", e.Message));
        CurrentStatus = Status.Error;
      }

      // Every exception is caught above, so the completed event is set whatever the final status.
      CompletedEvent.Set();

    }

  }
}
