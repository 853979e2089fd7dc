using System;
using System.Text;
using System.Xml;

namespace MiteVex.Common.Messages {
	/// <summary>
	/// Instant is a point in time, kept in UTC. In a PelsaVel it is written as
	/// &lt;instant utc="..." /&gt;; ReadXml reads the attribute and leaves the reader on the
	/// element, which PelsaVel then consumes.
	/// </summary>
	[Serializable()]
	public class Instant {
		private const string kUtcAttribute = "utc";
		private DateTime value;

		public Instant(DateTime dateTime) {
			this.value = dateTime.ToUniversalTime();
		}

		public Instant(Instant original) {
			this.value = original.value;
		}

		public DateTime Value {
			get { return this.value; }
		}

		public static Instant ReadXml(XmlReader reader) {
			string utc = reader.GetAttribute(kUtcAttribute);
			if (utc == null) {
				throw new XmlException("instant without a utc attribute");
			}
			return new Instant(XmlConvert.ToDateTime(utc, XmlDateTimeSerializationMode.Utc));
		}

		public void WriteXml(StringBuilder sb) {
			sb.AppendFormat("<{0} {1}=\"{2}\" />", PelsaVel.kTypeInstant, kUtcAttribute,
				XmlConvert.ToString(this.value, XmlDateTimeSerializationMode.Utc));
		}
	}
}
