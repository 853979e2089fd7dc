namespace MiteVex.Common.Messages.Enumerations {
	// Defines the persistence status of a persistent object.
	// Ordered in numerical order so the enum value can be stored to the DB.
	// Do not change order!  Also updated sbgeneric.PersistenceStatus.cs.
	public enum PersistenceStatus {
    // unmodified status - object has just been populated from DB for example
    kUnmodified,
    // modified status - an existing object has been changed, SelectAdd needed to persist
    kModified,
    // new status - a new object has been created and populated but has not been saved
    kNew,
    // deleted status - an existing object should be removed from DB in next SelectAdd
    kDeleted,
    // initial status - an object that has never been saved or loaded
    kDefault,
    // a new object waiting for its first add; the same status as kNew
    awaitingAdd = kNew
  } // enum PersistenceStatus
} // namespace MiteVex.Common.Messages.Enumerations
