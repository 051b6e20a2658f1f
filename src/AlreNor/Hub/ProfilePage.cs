/*
 * Profile editing page. On display it swaps the hub chrome for the profile background. It then
 * loads the current profile into the slug and name fields and the picture, and only after that
 * enables slug checking. CheckSlug debounces availability checks through a coroutine and colors
 * the slug red or green. Validate saves the edits and closes; Logout replaces the account with a
 * new anonymous one before closing.
 */
using System.Collections;
using System.Collections.Generic;

using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AlreNor.Services.ExternalServices.Analytics;

namespace AlreNor.Hub
{
    public class ProfilePage : AbstractPage
    {
        float slugTime;
  
        [SerializeField]
        Image ProfileImage;
        [SerializeField]
        InputField Slug;
        [SerializeField]
        InputField FirstName;
        [SerializeField]
        InputField LastName;

        [SerializeField]
        ErrorObject ErrorFields;

        /// <summary>
        /// Seconds of quiet after the last slug edit before availability is queried, counted down
        /// in 0.1 s steps.
        /// </summary>
        [SerializeField]
        float delayBetweenSlugCheck;
        [Space]
        [SerializeField]
        GameObject MainBack;

        [SerializeField]
        GameObject ProfileIcon;

        [SerializeField]
        GameObject ProfileBack;
        [SerializeField]
        GameObject Footer;

        [SerializeField]
        Sprite NewProfileImage;
        [SerializeField]
        Texture2D NewProfileTexture;

        SelfUser mySelf;

        public override string Name
        {
            get
            {
                return "Profil";
            }
        }

        Color defaultColor;

        public override void OnDisplay()
        {
            ProfileBack.SetActive(true);
            ProfileIcon.SetActive(false);
            MainBack.SetActive(false);
            Footer.SetActive(false);
            ErrorFields.Reset(defaultColor);
            Account.GetProfile().ThenInMainThread((mySelf) =>
            {
                this.mySelf = mySelf;
                // Captured before any red or green is applied, so Reset and an unchanged slug can
                // restore the field's own color.
                defaultColor = Slug.textComponent.color;
                Slug.text = mySelf.Slug;
                FirstName.text = mySelf.FirstName;
                LastName.text = mySelf.LastName;
                // Set only after mySelf is assigned, because CheckSlug reads it.
                enabledCheck = true;
                mySelf.ProfilePicture.Then((image) =>
                {
                    ProfileImage.sprite = image;
                });
            });
           
        }

        public override void OnClose()
        {
            enabledCheck = false;
            ProfileBack.SetActive(false);
            ProfileIcon.SetActive(true);
            MainBack.SetActive(true);
            Footer.SetActive(true);
        }

        Sequence checkSequence;
        float delayToWait;
        bool coroutineLoading;
        bool enabledCheck;

        IEnumerator CheckSlugCoroutine()
        {
            coroutineLoading = true;
            WaitForSeconds wait = new WaitForSeconds(0.1f);
            // CheckSlug may reset delayToWait while this loop runs, so continued typing keeps
            // postponing the request. With a 0.5 s delay, the request goes out about five ticks
            // after the last edit.
            while (delayToWait > 0)
            {
                yield return wait;
                delayToWait -= 0.1f;
            }
            (Account.CheckSlugAvailable(Slug.text)).Then((result) => 
            {
                if (!result)
                {
                    Slug.textComponent.color = Color.red;
                    ErrorFields.SetError("Fail");
                }
                else
                {
                    ErrorFields.Reset(defaultColor);
                    Slug.textComponent.color = Color.green;
                }
            });
            // Cleared as soon as the request is sent, not when it answers, so a new edit can start
            // another check while one is still in flight.
            coroutineLoading = false;
        }

        public void CheckSlug()
        {
            // Slugs shorter than three characters, and edits made before the profile has loaded,
            // are ignored and leave the colors as they are.
            if (!enabledCheck || Slug.text.Length < 3)
                return;
            ErrorFields.Reset(defaultColor);
            // Typing back the current slug needs no server check and just restores the normal
            // color.
            if (string.Equals(mySelf.Slug, Slug.text))
            {
                Slug.textComponent.color = defaultColor;
            }
            else
            {
                delayToWait = delayBetweenSlugCheck;
                // A running coroutine picks up the new delay itself, so at most one countdown
                // runs.
                if (!coroutineLoading)
                    StartCoroutine(CheckSlugCoroutine());
            }
        }

        public void ClosePage()
        {
            pageController.Close();
        }

        public void ClickOnValidate()
        {
            AnalyticsCenter.SendEvent("HUB_EDIT_PROFILE", AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
            // Gender and birthdate are sent back unchanged from the loaded profile. The picture
            // sent is the serialized NewProfileImage sprite.
            Account.UpdateUser(Slug.text, FirstName.text, LastName.text, mySelf.Gender, mySelf.Birthdate, NewProfileImage)
                .Then(a => ClosePage())
                .Catch(Debug.LogError);
        }

        public void Logout()
        {
            AnalyticsCenter.SendEvent("HUB_LOGOUT", AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS | AnalyticsCenter.PROVIDERS.FIREBASE);
            Loader.SetActive(true);
            Account.Logout();
            Account.CreateAnonymous()
                .Then(a =>
                {
                    // Re-runs the init hook for the new anonymous account before hiding the
                    // loader.
                    AfterInit();
                    Loader.SetActive(false);
                    ClosePage();
                });
        }

    }
}
