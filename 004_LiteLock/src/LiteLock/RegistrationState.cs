namespace LiteLock
{
	/// <summary>
	/// The trial and registration state that Lock.State tells.
	/// </summary>
	public enum RegistrationState
	{
		REGISTERED_COPY,
		TAMPERED,
		FIRST_RUN,
		EXPIRED,
		IN_TRIAL,
		UNKNOWN
	}
}
