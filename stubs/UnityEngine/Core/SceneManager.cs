// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads the scenes the host registered with EngineHost.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Called during a frame, the scene is loaded at the frame's end; otherwise at once. An
        /// index the host did not register gives an error line and nothing else.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!EngineHost.HasScene(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been registered (EngineHost.RegisterScene).");
                return;
            }
            EngineHost.RequestLoad(sceneBuildIndex);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(EngineHost.activeScene);
        }
    }
}
