using System.Collections;
using UnityEngine;

namespace FX
{
	/// <summary>
	/// Hit-stop: Freeze slows time down to frozenTimeScale for duration real seconds, then sets it
	/// back to normal. A new Freeze restarts the wait.
	/// </summary>
	public class TimeStopper : MonoBehaviour
	{
		[SerializeField] private float frozenTimeScale = 0.05f;
		[SerializeField] private float duration = 0.15f;

		public void Freeze()
		{
			StopAllCoroutines();
			Time.timeScale = frozenTimeScale;
			StartCoroutine(Unfreeze());
		}

		private IEnumerator Unfreeze()
		{
			yield return new WaitForSecondsRealtime(duration);
			Time.timeScale = 1f;
		}
	}
}
