// Stand-in for LLCryptoLib.CallbackPoint (the LLCryptoLib library can't be had).
namespace LLCryptoLib
{
	/// <summary>
	/// Progress callback: a negative value starts a phase of that many steps, titled by message;
	/// a positive value reports the step reached.
	/// </summary>
	public delegate void CallbackPoint(int value, string message);
}
