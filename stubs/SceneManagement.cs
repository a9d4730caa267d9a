// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): scenes are made by a loader that
// the host hands in, in build order; a load asked for during a frame happens at the next frame.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        private static string[] sceneNames = new string[0];
        private static Action<int> makeScene;
        private static Scene activeScene;
        private static int pendingIndex = -1;

        /// <summary>For the host: the scenes in build order, and what makes the scene of an index.</summary>
        public static void SetScenes(string[] names, Action<int> loader)
        {
            sceneNames = names;
            makeScene = loader;
        }

        public static Scene GetActiveScene() => activeScene;

        public static void LoadScene(string sceneName) => LoadScene(Array.IndexOf(sceneNames, sceneName));

        /// <summary>An index past the last scene is logged and loads nothing.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= sceneNames.Length)
            {
                Debug.Log("Scene " + sceneBuildIndex + " is not in the build");
                return;
            }
            pendingIndex = sceneBuildIndex;
        }

        internal static bool IsLoadPending => pendingIndex >= 0;

        /// <summary>Drops the old scene, makes all objects of the new one, then runs every Awake.</summary>
        internal static void LoadPending()
        {
            if (!IsLoadPending) return;
            activeScene = new Scene { buildIndex = pendingIndex, name = sceneNames[pendingIndex] };
            pendingIndex = -1;
            Engine.Clear();
            makeScene(activeScene.buildIndex);
            Engine.AwakeAll();
        }
    }
}
