/*
 * Displays the seconds since Awake, unformatted, every frame. Any victory event, true or false,
 * disables the component so the text freezes, then plays the blink animation.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InGame
{
    public class TimeIndicator : MonoBehaviour
    {
        private float startTime;

        private void Awake()
        {
            // Time.time is scaled game time, so the timer stops advancing while timeScale is 0.
            startTime = Time.time;
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", gameObject, a => { Stop(); });
        }

        private void Update()
        {
            float currentTime = Time.time - startTime;
            GetComponent<Text>().text = $"{currentTime}";
        }

        private void Stop()
        {
            enabled = false;
            GetComponent<Animator>().Play("timeblink", 0, 0);
        }
    }
}
