/*
 * Lets the current thread act under other Windows credentials through LogonUser and
 * WindowsIdentity.Impersonate, and returns to the earlier identity on Dispose. Callers call
 * Impersonate, do the access that needs the credentials, then dispose. An empty login changes
 * nothing and reports success. Failures are logged and returned as false instead of being thrown.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace DLPCommon
{
    public class Impersonator : IDisposable
    {
	    private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        const int LOGON32_LOGON_INTERACTIVE = 2;
        const int LOGON32_LOGON_NETWORK = 3;
        const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
        const int LOGON32_PROVIDER_DEFAULT = 0;
        const int LOGON32_PROVIDER_WINNT50 = 3;
        const int LOGON32_PROVIDER_WINNT40 = 2;
        const int LOGON32_PROVIDER_WINNT35 = 1;

        WindowsImpersonationContext _impersonationContext;

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DuplicateToken(IntPtr existingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr duplicateTokenHandle);

		public bool Impersonate(string host, string login, string password)
		{
            logger.Info("Impersonate()=> host {0}", host);
            logger.Trace("Impersonate()=> host {0}, login {1}, pass {2}", 
                                            host,
                                            login,
                                            new string('*', string.IsNullOrEmpty(password) ? 1 : password.Length));

			if (string.IsNullOrEmpty(login))
				return true;

			try
			{
			    if (login.StartsWith(host + "\\", StringComparison.CurrentCultureIgnoreCase))
			    {
			        login = login.Remove(0, host.Length + 1);
			    }
			    else if (login.Contains("\\"))
			    {
			        string[] temp = login.Split('\\');
                    host = temp[0];
                    login = temp[1];
			    }
				IntPtr tokenHandle = IntPtr.Zero;

				// With LOGON32_LOGON_NEW_CREDENTIALS, the thread keeps its local identity and uses
				// the given credentials only for outbound network access. Wrong credentials may
				// therefore show up only when the remote resource is accessed.
				var rv = LogonUser(login, host, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_WINNT50, ref tokenHandle);
				if (!rv)
					throw new Win32Exception();

				try
				{
					_impersonationContext = WindowsIdentity.Impersonate(tokenHandle);
				}
				finally
				{
					// The token handle is closed right after Impersonate, and the impersonation
					// lasts until Dispose calls Undo.
					CloseHandle(tokenHandle);
				}
			}
            catch (Exception ex)
            {
				logger.Fatal("Exception during impersonation: {0}", ex.Message);
				return false;
            }
			return true;
		}

		public void Dispose()
		{
			// With no successful impersonation the context is null, so Dispose does nothing.
			if (_impersonationContext != null)
			{
				_impersonationContext.Undo();
				_impersonationContext.Dispose();
			}
		}
	}
}
