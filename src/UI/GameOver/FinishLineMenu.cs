/*
 * Finish-line menu that copies Rank into its Animator's integer parameter every frame and displays
 * the challenge popup when AnimationTrigger is reached by name.
 */
using Challenges;
using Gameplay.Player;
using JetBrains.Annotations;
using AlreNor.Services.DevTools.EventListener;
using UI.InGame;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GameOver
{
    public class FinishLineMenu : MonoBehaviour
    {
        /// <summary>
        /// Written by MenuDirector.FillLeaderBoard with the player's last rank; Update copies it
        /// into the Animator so that its states can branch on it.
        /// </summary>
        public int Rank;

        private Animator animator;

        [SerializeField] private ChallengePopup popup;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }
    
        [UsedImplicitly]
        private void AnimationTrigger()
        {
            popup.Display();
        }
        
        private void Update()
        {
            animator.SetInteger("Rank", Rank);
        }
    }
}
