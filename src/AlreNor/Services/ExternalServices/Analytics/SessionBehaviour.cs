/*
 * Turns focus changes into session timing: gaining focus marks the start, and losing it sends the
 * elapsed time through GameEvents.
 */
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
	internal class SessionBehaviour : MonoBehaviour
	{

		private void OnApplicationFocus(bool hasFocus)
		{
			if (hasFocus)
			{
				GameEvents.lastFocusTime = Time.unscaledTime;
			}
			else
			{
				GameEvents.SessionTimeEvent();
			}
		}

	}
}
