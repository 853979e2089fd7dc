namespace MiteVex.Common.Util
{
	using System.Security;
	using System.Security.Permissions;

	using MiteVex.Common.Exceptions;

	/// <summary>
	/// Provides permission-based controls for accessing certain secure features of the platform.
	/// </summary>
	static public class Security
	{
		#region public methods --------------------------------------------
		/// <summary>
		/// Indicate if this assembly has full trust.
		/// </summary>
		static public bool HasFullTrust
		{
			get
			{
				bool success = false;
				try
				{
					PermissionSet ps = new PermissionSet (PermissionState.Unrestricted);
					// Demand checks every caller on the stack, not just this assembly, so a
					// partially trusted caller makes this false. Only SecurityException is caught;
					// other exceptions propagate.
					ps.Demand();
					success = true;
				}
				catch (SecurityException)
				{
				}
				return success;
			}
		}

		#endregion public methods -----------------------------------------
	}
}
