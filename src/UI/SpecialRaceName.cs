/*
 * Sets the Text to the name that ModesUtils.NameMap gives for the current special level's mode.
 */
namespace UI
{
    using LevelDesign;
    using LevelDesign.SpecialModes;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Text))]
    public class SpecialRaceName : MonoBehaviour
    {
        void Awake()
        {
            GetComponent<Text>().text = ModesUtils.NameMap[LevelBuilder.CurrentSpecialLevel];
        }
    }
}
