/*
 * Error line of a hub form: SetError shows the message in red, Reset clears it and gives the text
 * the colour passed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    public class ErrorObject : MonoBehaviour
    {
        [SerializeField]
        Text text;

        public void Reset(Color color)
        {
            text.text = string.Empty;
            text.color = color;
        }

        public void SetError(string error)
        {
            text.text = error;
            text.color = Color.red;
        }
    }
}
