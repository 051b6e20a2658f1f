/*
 * Scales the EventSystem drag threshold once at Awake by screen DPI relative to a reference, so
 * with the defaults 400 dpi gives round(400 / 100 * 8) = 32 pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlreNor.Tools.Class
{
	[RequireComponent(typeof(EventSystem))]
	public class AdaptDpiDragThreshold : MonoBehaviour
	{

		[SerializeField]
		int referenceDpi = 100;
		[SerializeField]
		float referencePixelDrag = 8.0f;

		void Awake()
		{
			UpdatePixelDrag(Screen.dpi);
		}

		void UpdatePixelDrag(float screenDpi) {
			GetComponent<EventSystem>().pixelDragThreshold = Mathf.RoundToInt(screenDpi / referenceDpi * referencePixelDrag);
		}
	}
}
