namespace MiteVex.Common.Messages.Enumerations {
	/// <summary>
	/// AllowedTypes consists of an enum comprised of our allowable message value
	/// types. The PelsaVel class supports values of these types.
	/// </summary>
	public enum AllowedTypes {
		/// <summary>
		/// kUnsupported is 0, so an AllowedTypes value that was never assigned reads as
		/// unsupported.
		/// </summary>
		kUnsupported,
    kNull,
		/// <summary>
		/// The values are mapped by name in AllowedPelsaVelTypes, and no numeric value is relied
		/// on there.
		/// </summary>
		kInt,					// System.Int32
		kUint,				// System.UInt32
		kLong,				// System.Int64
		kUlong,				// System.UInt64
		kString,			// System.String
		kByteArray,		// System.Byte[]
		kBool,				// System.Boolean
		kFloat,				// System.Single
		kDouble,			// System.Double
		kDecimal,			// System.Decimal
		kInstant,			// MiteVex.Common.Messages.Instant
		kTimeSpan,		// System.TimeSpan
		kPelsaVelDict,	// MiteVex.Common.Messages.PelsaVelDict
		kPelsaVelArray	// MiteVex.Common.Messages.PelsaVelArray
	}
} // ns
