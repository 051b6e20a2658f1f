/*
 * Fills one ranking tab. A coroutine puts the first three ranks on podium slots and instantiates a
 * RankLine under List for each further rank, placing one entry per frame. SetActiveContent shows
 * or hides the tab together with its parent.
 */
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.Ranking;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Hub.Rank
{
    public class TabController : MonoBehaviour
    {
        [SerializeField]
        private List<PodiumElement> podiums;
        [SerializeField]
        private RankLine RankLinePrefab;
        [SerializeField]
        private Transform List;

        private RankResponse _response;
        /// <summary>
        /// Kept across calls, so a later FillWithRanks resumes after the entries already placed
        /// instead of starting over.
        /// </summary>
        private int index;

        public IEnumerator FillWithRanks(RankResponse response)
        {
            if (podiums != null && RankLinePrefab != null && List != null)
            {
                var wait = new WaitForEndOfFrame();
                while (index < 3 && index < response.Ranks.Count)
                {
                    podiums[index].gameObject.SetActive(true);
                    podiums[index].Init(response.Ranks[index], index + 1);
                    yield return wait;
                    ++index;
                }
                RankLine last = null;
                while (index < response.Ranks.Count)
                {
                    last = Instantiate(RankLinePrefab, Vector3.zero, Quaternion.identity, List);
                    last.Init(response.Ranks[index], index + 1);
                    yield return wait;
                    // After the frame wait, only the line's z position is set to 0.
                    last.transform.SetPosition(z: 0f);
                    ++index;
                }
                if (last != null)
                {
                    last.gameObject.SetActive(false);
                    yield return new WaitForEndOfFrame();
                    last.gameObject.SetActive(true);
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        public void SetActiveContent(bool value)
        {
            transform.parent.gameObject.SetActive(value);
            gameObject.SetActive(value);
        }
      
    }
}
