/*
 * Shows a debug row for one achievement. Init shows its name. Pressing Set sends the integer typed
 * in ValueField to AchievementsController as the user's value for that achievement, then logs
 * whether the update granted a reward.
 */
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.UI.Unity;
using RSG;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace AlreNor.Template.Achievements
{
    public class CustomAchievementSetterComponent : MonoBehaviour
    {
        public Text Name;
        public InputField ValueField;
        public Button SetButton;

        private Achievement _achievement;

        private void Start()
        {
            SetButton.onClick.AddListener(
                delegate
                {
                    // int.Parse throws on empty or non-numeric text, so nothing is sent in that
                    // case.
                    int value = int.Parse(ValueField.text);

                    AchievementsController.SetUserValue(_achievement.Id, value)
                        .Then(delegate(bool gotReward) { Debug.Log("Got reward : " + gotReward.ToString()); });
                });
        }

        public void Init(Achievement achievement)
        {
            _achievement = achievement;
            
            Name.text = _achievement.Name;
        }
    }
}
