// Stand-in for the Unity engine (UnityEngine.SceneManagement: SceneManager, Scene, LoadSceneMode): a scene is code that makes
// its objects, registered by the host with its build index and name (UnityHost.Host.RegisterScene). A load happens at the
// start of the next frame: a single load destroys what is not kept by DontDestroyOnLoad, then runs the scene's code.
using UnityHost;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly Engine.SceneData m_Data;

        internal Scene(Engine.SceneData data)
        {
            m_Data = data;
        }

        public int buildIndex
        {
            get { return m_Data == null ? -1 : m_Data.buildIndex; }
        }

        public string name
        {
            get { return m_Data == null ? null : m_Data.name; }
        }

        public GameObject[] GetRootGameObjects()
        {
            return Engine.Roots(m_Data);
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var scene in Engine.loadedScenes)
            {
                if (scene.name == name)
                    return new Scene(scene);
            }
            return new Scene(null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestLoad(Engine.FindScene(sceneBuildIndex), LoadSceneMode.Single, "#" + sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestLoad(Engine.FindScene(sceneName), LoadSceneMode.Single, sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.RequestLoad(Engine.FindScene(sceneName), mode, sceneName);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return Engine.RequestUnload(sceneName);
        }
    }
}
