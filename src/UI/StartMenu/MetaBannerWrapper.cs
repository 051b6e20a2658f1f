using LevelDesign;
using UnityEngine;

namespace UI.StartMenu
{
    public class MetaBannerWrapper : MonoBehaviour
    {
        [SerializeField] private GameObject regularRace;
        [SerializeField] private GameObject specialRace;
        
        private void Start()
        {
            bool isSpecialLevel = LevelBuilder.IsSpecialLevel;
            
            regularRace.SetActive(!isSpecialLevel);
            specialRace.SetActive(isSpecialLevel);
            Debug.Log($"isSpecialLevel:{isSpecialLevel}");
        }

#if UNITY_EDITOR
        private void OnValidate()
        {
        }
#endif
    }
}
