/*
 * Fills the banner with rich-text markup built from the race count left before the special race,
 * which comes from RaceLeftDisplay, and shows the count in raceCountColor.
 */
using LevelDesign;
using UI.StartMenu;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Shop
{
    [RequireComponent(typeof(Text))]
    public class ShopBanner : RaceLeftDisplay
    {
        [SerializeField] private int bigFontSize;
        [SerializeField] private int smallFontSize;
        [SerializeField] private Color raceCountColor;

        private void Awake()
        {
            // Runs RaceLeftDisplay's Awake before left is read below.
            base.Awake();

            string raceCountColorHtml = ColorUtility.ToHtmlStringRGB(raceCountColor);

            if (left != 0)
            {
                GetComponent<Text>().text =
                    $"<color=#{raceCountColorHtml}><size={bigFontSize}>{left}</size></color> <size={smallFontSize}> 场比赛后是</size> <size={bigFontSize}>特殊比赛</size> &";
            }
            else
            {
                Text text = GetComponent<Text>();
                text.text = $"<color=#{raceCountColorHtml}><size={bigFontSize}>特殊比赛 !</size></color>";
                text.alignment = TextAnchor.MiddleCenter;
                // When no races are left, the text is centred and the sibling directly after it is
                // hidden.
                transform.parent.GetChild(text.transform.GetSiblingIndex() + 1).gameObject.SetActive(false);
            }
        }
    }
}
