/*
 * Exposes the scanner over .NET Remoting. Each call logs and forwards to the Scanner singleton.
 * Start, progress and ping first fire an optional host callback. Start failures come back as
 * StartScanningResponse errors, not exceptions. Quit stops the executor and all tasks, then exits
 * from a one-shot timer a second later.
 */
using System;
using NLog;
using System.Collections.Generic;
using DLPScanner.Patterns;
using System.Threading;
using DLPScanner;

namespace DLPCommon
{


  public class ScannerRpc : MarshalByRefObject, IScannerRpc
  {
    private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Holds the Quit timer so it stays referenced and is not collected before it fires.
    /// </summary>
    private Timer exitTimer;

    public delegate void OnPingHandler();
    public delegate void OnGetProgressHandler();
    public delegate void OnAboutToStartScanningHandler();
    public delegate void OnStartScanningCompletedHandler();
    public delegate void OnExitHandler();

    public OnExitHandler OnExit { get; set; }
    public OnGetProgressHandler OnGetProgress { get; set; }
    public OnPingHandler OnPing { get; set; }
    public OnAboutToStartScanningHandler OnAboutToStartScanning { get; set; }
    public OnStartScanningCompletedHandler OnStartScanningCompleted { get; set; }




    /// <summary>
    /// Returning null gives this remoting object an infinite lease, so it is not disconnected after
    /// idle time.
    /// </summary>
    public override object InitializeLifetimeService()
    {
      return null;
    }

    public StartScanningResponse StartScanning(ScanId scanId, string path, List<PatternDefinition> definitions, ScanOptions options, string login, string password)
    {
      logger.Info("ScannerRpc.StartScanning: scanId = {0}, scanName = {1}, path={2}", scanId.Guid, scanId.Value, path);

      // The about-to-start callback runs before the task is created. The completed callback in
      // finally runs on success and after every caught error.
      try
      {
        if (OnAboutToStartScanning != null)
          OnAboutToStartScanning();

        return Scanner.Instance.StartScanTask(scanId, path, new PatternMatcher(definitions), options, login, password);
      }
      catch (CycleDetectedException)
      {
        // A CycleDetectedException from either call in the try becomes an ExecutionError with a
        // fixed message.
        return new StartScanningResponse(Errors.ExecutionError, "Cycle detected on scan patterns ordering");
      }
      catch (Exception e)
      {

        logger.Info("ScannerRpc.StartScanning: scanId = {0}, scanName = {1}, path={2}, Error: {3}", scanId.Guid, scanId.Value, path, e);
        return new StartScanningResponse(Errors.ExecutionError, e.Message);
      }
      finally
      {
        if (OnStartScanningCompleted != null)
          OnStartScanningCompleted();
      }
    }

    public void StopScanning(ScanId scanId, int id)
    {
      logger.Info("ScannerRpc.StopScanning: scanId = {0}, scanName = {1}, scanTaskId = {2}", scanId.Guid, scanId.Value, id);
      Scanner.Instance.StopScanTask(scanId, id);
    }

    public ScanProgress GetProgress(ScanId scanId, int id)
    {
      if (OnGetProgress != null)
        OnGetProgress();


      var rc = Scanner.Instance.GetProgress(scanId, id);
      // Status is overwritten with the live task status by an enum cast, so both enums must share
      // numeric values. Unknown ids give a fresh ScanProgress with Stopped.
      rc.Status = (ScanStatus)Scanner.Instance.GetStatus(scanId, id);
      return rc;
    }

    public void PauseScanning(ScanId scanId, int id)
    {
      logger.Info("ScannerRpc.PauseScanning: scanId = {0}, scanName = {1}, scanTaskId = {2}", scanId.Guid, scanId.Value, id);
      Scanner.Instance.PauseScanTask(scanId, id);
    }

    public void ResumeScanning(ScanId scanId, int id)
    {
      logger.Info("ScannerRpc.ResumeScanning: scanId = {0}, scanName = {1}, scanTaskId = {2}", scanId.Guid, scanId.Value, id);
      Scanner.Instance.ResumeScanTask(scanId, id);
    }

    public bool Ping()
    {
      if (OnPing != null)
        OnPing();
      return true;
    }

    public void Quit()
    {
      logger.Info("Scanner got Quit request");

      logger.Info("Stopping scan tasks executor");
      // The executor is stopped before the running tasks.
      Scanner.Instance.StopScanTaskExecutor();

      logger.Info("Stopping all active tasks & waiting for all tasks done");
      Scanner.Instance.StopAllScanTasks();

      logger.Info("All tasks done, quiting.. ");

      var t = new Timer(
        (o) =>
        {
          logger.Info("Executing exit timer");
          if (OnExit != null)
            OnExit();
          else
            System.Environment.Exit(0);
        }
        );

      exitTimer = t;
      // A due time of 1000 ms and a period of -1 fire the callback once on a pool thread, so Quit
      // returns before the exit runs. OnExit, when set, replaces Environment.Exit(0).
      t.Change(1000, -1);

      logger.Info("Scanner processed Quit request, exit timer is intiated.. ");
    }
  }
}
