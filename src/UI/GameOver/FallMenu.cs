/*
 * Menu shown after a lost race on a level that is not special; its private AnimationTrigger is
 * reached by name rather than called in code, and it displays the assigned challenge popup.
 */
using Challenges;
using JetBrains.Annotations;
using LevelDesign;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.EventListener;
using Shell.Tools.Extensions;
using UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GameOver
{
    public class FallMenu : MonoBehaviour
    {
        [SerializeField] private ChallengePopup popup;
    
        private void AnimationTrigger()
        {
            popup.Display();
        }
    }
}
