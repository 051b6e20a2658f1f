// Stand-in for the Unity engine (UnityEngine.UI: Selectable, Button, InputField): plain state; the host clicks a Button with Click().
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        // Not Unity's API: the host's tap on the button. As in Unity, the tap does nothing unless the button is
        // enabled, its GameObject active in the hierarchy and the button interactable; a listener's exception is
        // logged, as the event system does. Returns whether onClick was invoked.
        public bool Click()
        {
            if (!isActiveAndEnabled || !interactable)
                return false;
            try
            {
                onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private Text m_TextComponent;
        [SerializeField] protected string m_Text = string.Empty;

        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        // Setting the text shows it in the text component, as the typed text does.
        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                if (m_TextComponent != null)
                    m_TextComponent.text = m_Text;
            }
        }
    }
}
