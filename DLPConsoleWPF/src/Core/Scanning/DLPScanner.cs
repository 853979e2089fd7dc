/*
 * Deploys a scanner executable to local or remote Windows hosts, then starts, probes, stops and
 * removes it. Remote hosts are reached through their admin share under an optional impersonated
 * login. Processes are handled through a WmiConnector that is disposed after each call. The usual
 * order is Upload, then StartProcess, then CheckProcess or CheckRpc, then DownloadDB for the
 * result database, then DeleteScanner. All members share static state: Location,
 * HostWorkingFolder, the two ports, the extra arguments, and the Rpc caches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using DLPCommon;
using NLog;
using ZetaLongPaths;

namespace DLPConsoleWPF.Core.Scanning
{
	/// <summary>
	/// Raised by Upload. Only the message of the wrapped exception reaches the base class; the
	/// exception object itself is not kept.
	/// </summary>
	public class ScannerUploadException : Exception
	{
		/// <summary>
		/// Upload picks AccessDenied for UnauthorizedAccessException and for one IOException
		/// HRESULT, and Other for every other failure.
		/// </summary>
		public enum Types
		{
			AccessDenied,
			Other
		};

		private readonly Types _type;

		public Types Type
		{
			get { return _type; }
		}

		public ScannerUploadException(Types type, Exception ex)
			: base(ex.Message)
		{
			_type = type;
		}
	}

	public class DLPScanner
	{
		/// <summary>
		/// A path relative to the admin share root, so with host "srv" the working folder is
		/// \\srv\admin$\Temp\DLP.
		/// </summary>
		private static string _hostWorkingFolder = "\\Temp\\DLP";

		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		static DLPScanner()
		{
			// The settings' defaults. The modes must use different ports: Rpc tries IPC for the
			// network-mode port and TCP for any other.
			ScannerPortInNetworkMode = 3334;
			ScannerPortInAppletMode = 3335;
		}

		/// <summary>
		/// Folder of the local scanner binaries. It is concatenated directly with file names, so it
		/// needs a trailing separator. It is also the working directory for a local start.
		/// </summary>
		public static string Location
		{
			get;
			set;
		}

		public static string HostWorkingFolder
		{
			get { return _hostWorkingFolder; }
			set { _hostWorkingFolder = value; }
		}

		private static readonly string DLPScannerExecutableName = "DLPScanner.exe";

		public static int ScannerPortInNetworkMode
		{
			get;
			set;
		}

		public static int ScannerPortInAppletMode
		{
			get;
			set;
		}

		private static string _additionalScannerArgs;

		/// <summary>
		/// Each of these WMI helpers opens its own connection and disposes it before returning.
		/// </summary>
		public static bool CheckClrNetworking(string host, string login, string password, long pid)
		{
			using (var connector = new WmiConnector(host, login, password))
			{
				return connector.CheckClrNetworking("dlpscanner", pid);
			}
		}

		public static bool GetProcessPerfParams(string host, string login, string password, int pid, out ScannerPerformanceParameters p)
		{
			using (var connector = new WmiConnector(host, login, password))
			{
				return connector.GetProcessPerfParams(pid, out p);
			}
		}

		/// <summary>
		/// Only processes whose command line is known are matched. A process counts as the applet
		/// copy exactly when its command line contains the literal "temp\dlp", whatever
		/// HostWorkingFolder holds.
		/// </summary>
		public static bool CheckProcess(string host, string login, string password, bool isApplet, out int pid)
		{
			using (var connector = new WmiConnector(host, login, password))
			{
				return connector.CheckProcess(DLPScannerExecutableName,
					delegate(ManagementBaseObject m)
					{
						var cmdLine = m["CommandLine"];
						if (cmdLine == null)
							return false;

						bool t = cmdLine.ToString().ToLower().Contains("temp\\dlp");
						return (t == isApplet);
					}, out pid);
			}
		}

		public static bool TerminateProcess(string host, string login, string password)
		{
			using (var connector = new WmiConnector(host, login, password))
			{
				return connector.TerminateProcess(DLPScannerExecutableName);
			}
		}

		/// <summary>
		/// Guards both dictionaries below; only Rpc touches them.
		/// </summary>
		private static readonly object _lock = new object();
		private static readonly Dictionary<string, IScannerRpc> _scannersByServer = new Dictionary<string, IScannerRpc>();
		/// <summary>
		/// Host name to resolved address. A failed or ambiguous lookup stores the host itself and
		/// is never retried.
		/// </summary>
		private static readonly Dictionary<string, string> _ipAddressesByHostName = new Dictionary<string, string>();

		/// <summary>
		/// Each call appends with a space separator and does not remove duplicates. Only
		/// StartProcess calls made afterwards see the change.
		/// </summary>
		public static void AddAdditionalScannerArgs(string args)
		{
			if (_additionalScannerArgs == null)
			{
				_additionalScannerArgs = args;
			}
			else
			{
				_additionalScannerArgs = _additionalScannerArgs + " " + args;
			}
		}

		public static int StartProcess(string host, string login, string password)
		{
			// With host null and the default ports this becomes "-p 3334 ..."; a remote host gets
			// 3335. When no extra arguments were added, slot {4} leaves a double space.
			string args = string.Format("-p {0} --shq {1} --stq {2} --slowfiletimeout {3} {4} --checkofflinetimeout {5} --checkaccessdeniedtimeout {6}", host == null ? ScannerPortInNetworkMode : ScannerPortInAppletMode, Properties.Settings.Default.ScannerHostQueue, Properties.Settings.Default.ScannerTotalQueue, Properties.Settings.Default.SlowFileTimeout, _additionalScannerArgs ?? "", Properties.Settings.Default.CheckOfflineTimeout, Properties.Settings.Default.CheckAccessDeniedTimeout);
			if (host == null)
				args += " --notcp";

			logger.Info("Executing scanner on host {0}, with parameters {1}", host, args);

			// A local start returns the new PID, or -1 when Process.Start reports that no process
			// was started. A remote start returns ExecuteProcess's value from HostWorkingFolder.
			if (host == null)
			{
				Process process = new Process
				{
					StartInfo = new ProcessStartInfo
					{
						FileName = DLPScannerExecutableName,
						WorkingDirectory = Location,
						Arguments = args
					}
				};

				if (!process.Start())
					return -1;

				return process.Id;
			}

			using (var connector = new WmiConnector(host, login, password))
			{
				return connector.ExecuteProcess(HostWorkingFolder, DLPScannerExecutableName, args);
			}
		}

		/// <summary>
		/// Proxies are cached per resolved address and port, and host names per resolved address,
		/// all under _lock. The cache keeps a ScannerRpcImpl wrapper, which every call returns.
		/// </summary>
		public static IScannerRpc Rpc(string host, int port)
		{
			// connect with scanner
			IScannerRpc scanner = null;
			// DNS resolution happens inside the lock, so concurrent callers wait on a slow lookup.
			lock (_lock)
			{
				string serverIP;
				string ip = null;

				if (!_ipAddressesByHostName.TryGetValue(host, out ip))
				{
					try
					{
						IPHostEntry result = Dns.GetHostEntry(host);
						// A single address is used as is. Any other count keeps the host name, so
						// the key and URL use the name.
						if (result.AddressList.Length == 1)
						{
							serverIP = result.AddressList[0].ToString();
						}
						else
						{
							//this could be multiple addresses or a single IPv6 address
							serverIP = host;
						}
					}
					catch (Exception ex)
					{
						logger.Warn("Rpc()=> Failed to resolve IP address for host {0}: {1}", host, ex);
						serverIP = host;
					}
					_ipAddressesByHostName[host] = serverIP;
				}
				else
				{
					serverIP = ip;
				}

				string key = string.Format("{0}:{1}", serverIP, port.ToString());
				if (_scannersByServer.ContainsKey(key))
				{
					scanner = _scannersByServer[key];
				}
				else
				{
					string rpcURL = "";
					bool ipcUsed = false;
					// The IPC URL always targets localhost, whatever host was passed.
					// Activator.GetObject only builds a proxy, so an unreachable server shows up
					// on the first real call, not here.
					if (port == ScannerPortInNetworkMode)
					{
						//try to use IPC if possible DGMAG-939
						try
						{
							rpcURL = string.Format("ipc://localhost:{0}/ScannerRpc", port);
							scanner = (IScannerRpc)Activator.GetObject(typeof(IScannerRpc), rpcURL);
							ipcUsed = true;
						}
						catch (Exception ex1)
						{
							logger.Error("Error creating IPC RPC: {0}", ex1);
							logger.Error("Will switch to TCP RPC");
						}
					}
					if (!ipcUsed)
					{
						rpcURL = "tcp://" + serverIP + ":" + port + "/ScannerRpc";
						scanner = (IScannerRpc)Activator.GetObject(typeof(IScannerRpc), rpcURL);
					}

					// Once cached, the wrapper is returned for that key even if later calls
					// through it fail.
					ScannerRpcImpl rpc = new ScannerRpcImpl(scanner, rpcURL);
					_scannersByServer[key] = rpc;
					scanner = rpc;
				}
			}
			return scanner;
		}

		/// <summary>
		/// Because the loop tests numRetries-- != 0, numRetries 3 allows up to three pings with a
		/// sleep after each failure. Zero makes no attempt, and a negative count loops until
		/// success or the Executor timeout.
		/// </summary>
		public static bool CheckRpc(string host, int port, int numRetries, int sleepInterval, int timeout)
		{
			bool rpcOnline = false;

			bool result = Executor.Execute(delegate
			{
				int i = 0;
				while (numRetries-- != 0)
				{
					try
					{
						logger.Info("Checking Rpc: iteration {0}", ++i);
						var scanner = DLPScanner.Rpc(host, port);
						scanner.Ping();
						rpcOnline = true;
						break;
					}
					catch (Exception)
					{
						logger.Error("Couldn't access DLPScanner's RPC service on host {0}", host);
					}
					System.Threading.Thread.Sleep(sleepInterval);
				}
			}, timeout);

			// When Executor.Execute returns false, the result is forced to offline even if a ping
			// had already succeeded.
			if (result == true)
			{
				logger.Info("Rpc status checked, rpc is {0}", rpcOnline ? "online" : "offline");
			}
			else
			{
				logger.Error("Rpc check exceed timeout ({0} ms) and has been aborted, assuming Rpc status offline", timeout);
				rpcOnline = false;
			}
			return rpcOnline;
		}

		/// <summary>
		/// Upload copies these in order from Location; a missing file aborts the remaining copies.
		/// </summary>
		private static string[] _scannerBinaries = new string[] {
			DLPScannerExecutableName, "WELROBEX.documentfilters.dll", "NLog.dll", "DLPCommon.dll", "System.Data.SQLite.dll", "CommandLine.dll", "pcre_wrapper_cs.dll", "re2_wrapper_cs.dll"
		};

		/// <summary>
		/// Without a login the current identity is used. The whole working folder is deleted
		/// recursively, and errors are only logged.
		/// </summary>
		public static void DeleteScanner(string host, string login, string pass)
		{
			using (Impersonator impersonator = new Impersonator())
			{
				if (login != null)
				{
					impersonator.Impersonate(host, login, pass);
				}

				try
				{
					ZlpIOHelper.DeleteDirectory(RemotePath(host, HostWorkingFolder), true);
				}
				catch (Exception ex)
				{
					logger.Error("Error on scanner cleanup: {0}", ex.Message);
				}
			}
		}

		public static string AdminShareFormatString
		{
			// {0} is the host and {1} a path starting with a backslash, e.g. "srv" and "\Temp\DLP"
			// give \\srv\admin$\Temp\DLP.
			get { return "\\\\{0}\\admin${1}"; }
		}

		public static string RemotePath(string host, string remotePath)
		{
			return string.Format(AdminShareFormatString, host, remotePath);
		}

		/// <summary>
		/// Creates the parent folder of the destination first and overwrites an existing file. For
		/// remotePath "\Temp\DLP\NLog.dll", the directory is \\srv\admin$\Temp\DLP. Failures are
		/// logged and rethrown.
		/// </summary>
		public static void UploadFile(string path, string remotePath, string host)
		{
			string dest = "";
			try
			{
				dest = string.Format(AdminShareFormatString, host, remotePath);
				string rPath = RemotePath(host, remotePath);
				// Cutting at the last backslash strips the file name and leaves the directory
				// path.
				int lastIndexOf = rPath.LastIndexOf("\\");
				rPath = string.Format(AdminShareFormatString, host, remotePath).Remove(lastIndexOf, rPath.Length - lastIndexOf);
				if (!System.IO.Directory.Exists(rPath))
				{
					System.IO.Directory.CreateDirectory(rPath);
				}
				System.IO.File.Copy(path, dest, true);
				logger.Info("File {0} has been copied to {1} successfully", path, dest);
			}
			catch (Exception ex)
			{
				logger.Error("Couldn't upload file '{0}' => '{1}': {2}", path, dest, ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// All copies run under one impersonation scope. Any failure stops the remaining copies and
		/// comes out as ScannerUploadException.
		/// </summary>
		public static void Upload(string host, string login, string pass)
		{
			try
			{
				using (Impersonator impersonator = new Impersonator())
				{
					if (login != null)
					{
						impersonator.Impersonate(host, login, pass);
					}
					foreach (string f in _scannerBinaries)
					{
						UploadFile(Location + f, HostWorkingFolder + "\\" + f, host);
					}

					// The logging config is optional and is uploaded only when present beside the
					// binaries.
					if (System.IO.File.Exists(Location + "NLog.config"))
					{
						UploadFile(Location + "NLog.config", HostWorkingFolder + "\\NLog.config", host);
					}
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new ScannerUploadException(ScannerUploadException.Types.AccessDenied, ex);
			}
			catch (System.IO.IOException ex)
			{
				// One specific HRESULT value maps to AccessDenied; every other IOException becomes
				// Other.
				int num = Marshal.GetHRForException(ex);
				logger.Error("IOException during upload: {0}, HRESULT = {1}", ex, num);
				if (num == -2147023570)
				{
					throw new ScannerUploadException(ScannerUploadException.Types.AccessDenied, ex);
				}
				else
				{
					throw new ScannerUploadException(ScannerUploadException.Types.Other, ex);
				}
			}
			catch (Exception ex)
			{
				throw new ScannerUploadException(ScannerUploadException.Types.Other, ex);
			}
		}

		/// <summary>
		/// When isRemoteMode is false, the file is copied from the host's working folder through
		/// the admin share. When true, it is copied from Location.
		/// </summary>
		public static void DownloadDB(string scannerHost, string login, string pass, bool isRemoteMode, string dbFileName, string path)
		{
			if (!isRemoteMode)
			{
				using (Impersonator impersonator = new Impersonator())
				{
					if (login != null)
					{
						impersonator.Impersonate(scannerHost, login, pass);
					}
					int i = 0;
					while (i < 5)
					{
						i++;
						try
						{
							string p = string.Format(AdminShareFormatString, scannerHost, HostWorkingFolder + "\\" + dbFileName);
							string p1 = path;
							System.IO.File.Copy(p, p1, true);
							break;   // success, no exceptions raised.
						}
						catch (Exception)
						{
							// The sleep runs before the check, so the fourth failure rethrows
							// after about 6 seconds of total waiting, and a fifth attempt never
							// occurs.
							System.Threading.Thread.Sleep(1500);
							if (i == 4)
							{
								throw;
							}
						}
					}
				}
			}
			else
			{
				int i = 0;
				while (i < 5)
				{
					i++;
					try
					{
						System.IO.File.Copy(Location + "\\" + dbFileName, path, true);
					}
					catch (Exception)
					{
						System.Threading.Thread.Sleep(1500);
						if (i == 4)
						{
							throw;
						}
						else
						{
							continue;
						}
					}
					break;   // success, no exceptions raised.
				}
			}
		}
	}

	/// <summary>
	/// GetProcessPerfParams fills these fields for a scanner process.
	/// </summary>
	public class ScannerPerformanceParameters
	{
		public ulong user_time;
		public ulong kernel_time;
		public ulong elapsed_time;
		public uint handle_count;
		public uint thread_count;
		public uint min_ws_size;
		public uint max_ws_size;
		public uint page_file_usage;
		public uint peak_page_file_usage;
		public ulong virtual_size;
		public ulong peak_virtual_size;
		public ulong ws_size;
		public ulong peak_ws_size;
		public ulong read_transfer;
		public ulong write_transfer;
		public DateTime creation_time;
		public DateTime termination_time;

		public override string ToString()
		{
			// The total CPU figure is user plus kernel time, e.g. u=100 and k=50 print as
			// total=150.
			return string.Format(@"cpu: total={0}, u={1}, k={2}; handles={3}, threads={4};
WorkingSet: current={5}, peak={6}, min={7}, max={8};
VirtualSize: current={9}, peak={10};
PageFile: current={11}, peak={12};
Transfer: read={13}, write={14};
Time: created={15}, terminated={16}",
				user_time + kernel_time, user_time, kernel_time,
				handle_count, thread_count,
				ws_size, peak_ws_size, min_ws_size, max_ws_size,
				virtual_size, peak_virtual_size,
				page_file_usage, peak_page_file_usage,
				read_transfer, write_transfer,
				creation_time.ToString(), termination_time.ToString());
		}
	}
}
