/*
 * A scene set in the inspector, kept by its name; it converts to that name wherever a scene name is
 * expected (ASceneController.LoadSceneAsync, SceneManager).
 */
using System;
using UnityEngine;

namespace AlreNor.Tools.Unity
{
    [Serializable]
    public class SceneField
    {
        [SerializeField]
        private string sceneName;

        public string SceneName
        {
            get { return sceneName; }
        }

        public static implicit operator string(SceneField sceneField)
        {
            return sceneField.SceneName;
        }
    }
}
