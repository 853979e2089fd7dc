using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Path filter for Windows hosts; it adds no fields and uses the base message format as is.
	/// </summary>
	[Serializable]
	public class WindowsFsPathFilterConfig : FsPathFilterConfig
	{
		public WindowsFsPathFilterConfig() : base()
		{}
		public WindowsFsPathFilterConfig(WindowsFsPathFilterConfig original) : base(original)
		{}

		public override int GetTypeIndex()
		{
			return(RegistrationFilterBase.kTypeWindowsPath);
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected WindowsFsPathFilterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}
	}
}
