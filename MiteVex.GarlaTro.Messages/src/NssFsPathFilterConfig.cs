using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Path filter for NSS volumes; it adds no fields and uses the base message format as is.
	/// </summary>
	[Serializable]
	public class NssFsPathFilterConfig : FsPathFilterConfig
	{
		public NssFsPathFilterConfig() : base()
		{}
		public NssFsPathFilterConfig(NssFsPathFilterConfig original) : base(original)
		{}

		public override int GetTypeIndex()
		{
			return(RegistrationFilterBase.kTypeNssPath);
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected NssFsPathFilterConfig(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}
	}
}
