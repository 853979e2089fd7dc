/*
 * Wraps another IScannerRpc, forwards each call unchanged and logs the request, the reply and any
 * exception. After logging, errors are rethrown with throw;, so callers see the same exception and
 * stack trace as the wrapped object gives. GetProgress alone retries once. The url is used only as
 * a label in the Ping and Quit log lines.
 */
using System;
using System.Collections.Generic;

namespace DLPCommon
{
    public class ScannerRpcImpl: IScannerRpc
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly IScannerRpc _rpc;
        private readonly string _rpcUrl;

        public ScannerRpcImpl(IScannerRpc rcp, string url)
        {
            _rpc = rcp;
            _rpcUrl = url;
        }

        /// <summary>
        /// The scan name and path are logged, but the login and password are not. The returned
        /// ScanTaskId is the id that StopScanning, GetProgress, PauseScanning and ResumeScanning
        /// take. A start that fails with a response carrying ScanTaskId -1 is returned, not thrown.
        /// </summary>
        public StartScanningResponse StartScanning(ScanId scanId, string path, List<PatternDefinition> patters, ScanOptions options, string login, string password)
        {
            try
            {
                logger.Info("Sending 'StartScanning' Rpc request: scan name = {0}, path = {1}", scanId.Value, path);
                var response = _rpc.StartScanning(scanId, path, patters, options, login, password);
                logger.Info("Got Rpc response for 'StartScanning' request: scan name = {0}, path = {1}, scanTaskId = {2}",
                    scanId.Value, path, response.ScanTaskId);
                return response;
            } catch (Exception exfw)
            {
                logger.Error("Exception on execution 'StartScanning' Rpc request for scan name = {0}, path = {1}: {2}",
                    scanId.Value, path, exfw);
                throw;
            }
        }

        public void StopScanning(ScanId scanId, int id)
        {
            try
            {
                logger.Info("Sending 'StopScanning' Rpc request: scan name = {0}, scanTaskId = {1}", scanId.Value, id);                
                _rpc.StopScanning(scanId, id);
                logger.Info("Got Rpc response for 'StopScanning' request: scan name = {0}, scanTaskId = {1}", scanId.Value, id);
            }
            catch (Exception exfw)
            {
                logger.Error("Exception on execution 'StopScanning' Rpc request for scan name = {0}, scanTaskId = {1}: {2}",
                    scanId.Value, id, exfw);
                throw;
            }
        }

        /// <summary>
        /// retryCount starts at 1, so a failure is logged and the call is tried once more at once,
        /// with no delay. If the second attempt also throws, that exception propagates. This makes
        /// at most two calls.
        /// </summary>
        public ScanProgress GetProgress(ScanId scanId, int id)
        {
            int retryCount = 1;
            while (true)
            {
                try
                {
                    logger.Info("Sending 'GetProgress' Rpc request: scan name = {0}, scanTaskId = {1}", scanId.Value, id);                
                    var response = _rpc.GetProgress(scanId, id);
                    logger.Info("Got Rpc response for 'GetProgress' request: scan name = {0}, scanTaskId = {1}, status = {2}, isQueued = {3}", 
                                        scanId.Value, id, response.Status, response.IsQueued);
                    return response;
                }
                catch (Exception exfw)
                {
                    logger.Error("Exception on execution 'GetProgress' Rpc request for scan name = {0}, scanTaskId = {1}: {2}",
                        scanId.Value, id, exfw);
                    if (retryCount > 0)
                    {
                        logger.Error("Retrying 'GetProgress'...");
                        retryCount--;
                    }
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Pause and Resume follow the pattern of StopScanning: a single attempt, with log lines
        /// before and after and the exception rethrown.
        /// </summary>
        public void PauseScanning(ScanId scanId, int id)
        {
            try
            {
                logger.Info("Sending 'PauseScanning' Rpc request: scan name = {0}, scanTaskId = {1}", scanId.Value, id);                
                _rpc.PauseScanning(scanId, id);
                logger.Info("Got Rpc response for 'PauseScanning' request: scan name = {0}, scanTaskId = {1}", scanId.Value, id);
            }
            catch (Exception exfw)
            {
                logger.Error("Exception on execution 'PauseScanning' Rpc request for scan name = {0}, scanTaskId = {1}: {2}",
                    scanId.Value, id, exfw);
                throw;
            }
        }

        public void ResumeScanning(ScanId scanId, int id)
        {
            try
            {
                logger.Info("Sending 'ResumeScanning' Rpc request: scan name = {0}, scanTaskId = {1}", scanId.Value, id);                
                _rpc.ResumeScanning(scanId, id);
                logger.Info("Got Rpc response for 'ResumeScanning' request: scan name = {0}, scanTaskId = {1}", scanId.Value, id);
            }
            catch (Exception exfw)
            {
                logger.Error("Exception on execution 'ResumeScanning' Rpc request for scan name = {0}, scanTaskId = {1}: {2}",
                    scanId.Value, id, exfw);
                throw;
            }
        }

        /// <summary>
        /// The remote answer is returned as is, and a failure to reach the server is thrown rather
        /// than turned into false.
        /// </summary>
        public bool Ping()
        {
            try
            {
                logger.Info("Sending 'Ping' Rpc request: url = {0}", _rpcUrl);                
                var response = _rpc.Ping();
                logger.Info("Got Rpc response for 'Ping' request: url = {0}", _rpcUrl);
                return response;
            } catch (Exception exfw)
            {
                logger.Error("Exception on execution 'Ping' Rpc request for url = {0}: {1}", _rpcUrl, exfw);
                throw;
            }
        }

        public void Quit()
        {
            try
            {
                logger.Info("Sending 'Quit' Rpc request: url = {0}", _rpcUrl);
                _rpc.Quit();
                logger.Info("Got Rpc response for 'Quit' request: url = {0}", _rpcUrl);
            } catch (Exception exfw)
            {
                logger.Error("Exception on execution 'Quit' Rpc request for url = {0}: {1}", _rpcUrl, exfw);
                throw;
            }
        }
    }
}
