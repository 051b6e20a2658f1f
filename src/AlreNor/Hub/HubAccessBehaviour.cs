/*
 * Button handler that loads the hub scene in the chosen orientation.
 */
using AlreNor.Tools.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlreNor.Hub
{
    public class HubAccessBehaviour : MonoBehaviour
    {
        [SerializeField]
        SceneField Landscape;
        [SerializeField]
        SceneField Portrait;


        [SerializeField]
        HUB_CHOOSED _choosenHub;

        public void ClickOnButton()
        {
            // Portrait is the default; only LANDSCAPE picks the landscape scene.
            SceneField scene = Portrait;
            if (_choosenHub == HUB_CHOOSED.LANDSCAPE)
                scene = Landscape;
            ASceneController.LoadSceneAsync(scene, true);
        }
    }
}
