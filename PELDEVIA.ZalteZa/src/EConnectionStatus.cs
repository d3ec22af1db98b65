/*
 * Connection states a push session can report, with VOID set to minus one.
 */
namespace PELDEVIA.ZalteZa
{
	
	public enum EConnectionStatus
	{
		VOID = -1,
		DISCONNECTED = 0,
		CONNECTING = 1,
		STREAMING = 2,
		POLLING = 3,
		STALLED = 4
	}
}
