/*
 * Plays a heavy impact haptic through FeedbackHapticHandler.
 */
using AlreNor.Services.GameTools.FeedbackHaptic;

namespace FX
{
	public static class Haptic
	{
		public static void Heavy()
		{
			FeedbackHapticHandler.Trigger(FeedbackHapticType.ImpactHeavy);
		}
	}
}
