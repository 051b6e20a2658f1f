/*
 * Styles a tab button: SetValue recolors the background, icon and label between their selected and
 * unselected colors, and skips any part left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    public class HUBButton : MonoBehaviour
    {
        [SerializeField]
        Color ButtonSelect;
        [SerializeField]
        Color ButtonUnSelect;
        [SerializeField]
        Color IconSelect;
        [SerializeField]
        Color IconUnSelect;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image button;
        [SerializeField]
        private Text text;

       
        public void SetValue(bool selected)
        {
            if (button != null)
                button.color = selected ? ButtonSelect : ButtonUnSelect;
            if(icon != null)
                icon.color = selected ? IconSelect : IconUnSelect;
            // The label reuses the icon colors, so icon and text always match.
            if(text != null)
                text.color = selected ? IconSelect : IconUnSelect;
        }
    }
}
