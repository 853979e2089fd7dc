/*
 * Process-wide registry of scans and their tasks, reached through the static Instance. Starting a
 * task finds or creates the Scan for its id, gives the task a new id and its own storage,
 * registers it and queues it on the shared executor. Later calls look the task up by scan id and
 * task id. Lookups that miss are ignored, or answered with empty progress and Stopped status.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DLPCommon;
using DLPScanner.Patterns;
using NLog;

namespace DLPScanner
{
  public class Scanner
  {
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();

    public static Scanner Instance = new Scanner();

    
    private readonly ConcurrentDictionary<ScanId, Scan> _scansById = new ConcurrentDictionary<ScanId, Scan>();

    private readonly ScanTasksExecutor _scanTasksExecutor = new ScanTasksExecutor {Name = "Scan Tasks Executor"};


    private Scanner()
    {
    }

    public ScanTasksExecutor ScanTaskExecutor
    {
      get
      {
        return _scanTasksExecutor;
      }
    }
    


    public void StartScanTaskExecutor()
    {
      _scanTasksExecutor.Start(false);
    }

    public void StopScanTaskExecutor()
    {
      // Waits up to 2000 ms for a graceful stop and terminates the executor only if it is still
      // running after that.
      _scanTasksExecutor.Stop(2000);
      if (_scanTasksExecutor.IsRunning())
      {
        _scanTasksExecutor.Terminate();
      }

    }

    int _idCounter = 0;
    public int NextTaskId()
    {

      // Ids are unique across all scans in the process and start at 1, since the counter starts at
      // 0 and is incremented before use.
      return Interlocked.Increment(ref _idCounter);
    }

    public StartScanningResponse StartScanTask(ScanId scanId, string pathOrPathList, PatternMatcher patternMatcher, ScanOptions options, string login, string password)
    {


      Scan scan = null;
      // Check-then-insert runs under the dictionary lock, so concurrent starts for a new scan id
      // share one Scan.
      lock (_scansById.DictionaryLock)
      {
        if (!_scansById.TryGetValue(scanId, out scan))
        {
          scan = new Scan();
          _scansById[scanId] = scan;
        }
      }
      // The task id is taken after the Scan is registered and before storage init. A failed init
      // therefore still uses up an id and leaves the Scan in the dictionary.
      var scanTaskId = NextTaskId();
      var storage = new Storage(new ResourceTree());

      try
      {
        // Each task gets its own database, named from the purified scan name plus the task id. For
        // example, task 7 of a scan whose purified name is Q1 uses Q1-7.
        var dbFileName = FileUtils.PurifiedPath(scanId.Value) + "-" + scanTaskId;
        storage.Init(dbFileName);
        var path = new System.Collections.Generic.List<string>();
        // Several roots arrive as one string joined by '*'. "C:\a*D:\b" becomes two paths; a
        // string without '*' stays a single path.
        var separatedPaths = pathOrPathList.Split('*');
        foreach (var s in separatedPaths)
        {
          path.Add(s);
        }
        var scanTask = new ScanTask(scan, path, patternMatcher, storage, scanTaskId, options, login, password)
        {
          SlowFileTimeout = ProgramOptions.Instance.SlowFileTimeout
        };
        // The task is registered before it is queued, so stop, pause and progress calls can find
        // it as soon as its id is returned.
        scan.ScanTasksById[scanTask.Id] = scanTask;
        _scanTasksExecutor.Enqueue(scanTask);
        return new StartScanningResponse(scanTaskId);
      }
      catch (DbException e)
      {
        logger.Error("Couldn't init db for scanId {0}, taskId {1}: {2}", scanId.Value, scanTaskId, e.Message);
        return new StartScanningResponse(Errors.ApplicationError, String.Format("Couldn't init db for scanId {0}, taskId {1}: {2}", scanId.Value, scanTaskId, e.Message));
      }
      catch (Exception e)
      {
        logger.Error("Unhandled exception for scanId {0}, taskId {1}: {2}", scanId.Value, scanTaskId, e.Message);
        return new StartScanningResponse(Errors.ExecutionError, e.Message);
      }
    }

    public void StopScanTask(ScanId scanId, int scanTaskId)
    {
      Scan scan = null;
      if (_scansById.TryGetValue(scanId, out scan))
      {
        ScanTask scanTask = null;
        if (scan.ScanTasksById.TryGetValue(scanTaskId, out scanTask))
        {
          // Queued tasks are removed by their owning Scan before the running task is asked to
          // stop.
          _scanTasksExecutor.RemoveScanTasks(scanTask.Scan);


          var timeout = 5000;

          // Stop gets 5000 ms; if it reports failure, the task is terminated.
          if (!scanTask.Stop(timeout))
          {
            logger.Fatal("We couldn't get scan task stopped for {0} and have no choice other than terminate it", timeout);
            scanTask.Terminate();
          }
        }
      }
    }


    public ScanProgress GetProgress(ScanId scanId, int scanTaskId)
    {
      Scan scan = null;
      if (_scansById.TryGetValue(scanId, out scan))
      {
        ScanTask scanTask = null;
        if (scan.ScanTasksById.TryGetValue(scanTaskId, out scanTask))
        {
          return scanTask.CurrentProgress;
        }
      }
      return new ScanProgress();
    }

    public AbstractTask.Status GetStatus(ScanId scanId, int scanTaskId)
    {
      Scan scan = null;
      if (_scansById.TryGetValue(scanId, out scan))
      {
        ScanTask scanTask = null;
        if (scan.ScanTasksById.TryGetValue(scanTaskId, out scanTask))
        {
          return scanTask.CurrentStatus;
        }
      }
      return AbstractTask.Status.Stopped;
    }

    public void ResumeScanTask(ScanId scanId, int scanTaskId)
    {
      Scan scan = null;
      if (_scansById.TryGetValue(scanId, out scan))
      {
        ScanTask scanTask = null;
        if (scan.ScanTasksById.TryGetValue(scanTaskId, out scanTask))
        {
          scanTask.Resume();
        }
      }
    }

    public void PauseScanTask(ScanId scanId, int scanTaskId)
    {
      Scan scan = null;
      if (_scansById.TryGetValue(scanId, out scan))
      {
        ScanTask scanTask = null;
        if (scan.ScanTasksById.TryGetValue(scanTaskId, out scanTask))
        {
          scanTask.Pause();
        }
      }
    }

    public void StopAllScanTasks()
    {
      // The dictionary lock is held for the whole shutdown, which also blocks StartScanTask from
      // adding a Scan meanwhile.
      Monitor.Enter(_scansById.DictionaryLock);
      try
      {
        var scans = _scansById.Keys();
        // Runs three passes. First every scan is signalled to stop. Then each scan is waited on
        // for up to 1000 ms in turn, so three scans can take up to three seconds. Finally whatever
        // is left is terminated.
        foreach (var scanId in scans)
        {
          _scansById[scanId].StopAllTasks();
        }

        foreach (var scanId in scans)
        {
          _scansById[scanId].WaitForCompletion(1000);
        }

        foreach (var scanId in scans)
        {
          _scansById[scanId].TerminateAllTasks();
        }
      }
      finally
      {
        Monitor.Exit(_scansById.DictionaryLock);
      }
    }
  }
}
