namespace MiteVex.Common.Messages {
	/// <summary>
	/// GenericDelegate describes methods which return no value. It provides a generic 
	/// method delegate for the remove quarantine operation.
	/// </summary>
	public delegate void GenericDelegate();
}
