using System;

namespace MiteVex.GarlaTro.Messages
{
	/// <summary>
	/// Identifies an agent: its id and the name it reports under.
	/// </summary>
	[Serializable]
	public class ClientId
	{
		private Guid idGuid;
		private string name;

		public ClientId(Guid idGuid, string name)
		{
			this.idGuid = idGuid;
			this.name = name;
		}

		public ClientId(ClientId original)
		{
			this.idGuid = original.idGuid;
			this.name = original.name;
		}

		public Guid IdGuid
		{
			get { return this.idGuid; }
		}

		public string Name
		{
			get { return this.name; }
		}
	}
}
