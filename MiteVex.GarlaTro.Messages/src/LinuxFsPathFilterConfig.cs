/*
 * Linux variant of the file-system path filter that adds no state of its own. Its GetConfig and
 * SetConfig pass straight through to FsPathFilterConfig, and the only difference is a type index
 * taken from RegistrationFilterTags rather than the base class's 12.
 */
using System;
using System.Security.Permissions;

using MiteVex.Common.Messages;
using MiteVex.Common.Messages.Enumerations;
using MiteVex.Common.Util;
using IRegistrationFilterConfig = MiteVex.GarlaTro.Messages.Interfaces.IRegistrationFilterConfig;

namespace MiteVex.GarlaTro.Messages
{
	[Serializable]
	public class LinuxFsPathFilterConfig : FsPathFilterConfig
	{
		public LinuxFsPathFilterConfig() : base()
		{}
		public LinuxFsPathFilterConfig(LinuxFsPathFilterConfig original) : base(original)
		{}

		public override int ClassSchemaRevision { get { return(1); } }

		public override PelsaVelDict GetConfig()
		{
			PelsaVelDict config = base.GetConfig();
			return(config);
		}

		public override void SetConfig(PelsaVelDict config)
		{
			base.SetConfig(config);
		}
		public override int GetTypeIndex()
		{
			return(RegistrationFilterTags.kLinuxFsPathIndex);
		}
	}
}
