namespace Burst.Game
{
	/// <summary>
	/// What to do when calling a GameComponent that has changed storage devices
	/// </summary>
	public enum StorageDeviceSelectorEventResponse
	{
		/// <summary>
		/// Zero is the default, so an unset response does nothing.
		/// </summary>
		None = 0,
		Prompt,
		Force
	}
}
