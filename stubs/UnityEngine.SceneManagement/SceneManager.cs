// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): a scene is the host's builder,
// kept under the scene's name and run again on each load.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;

        public GameObject[] GetRootGameObjects() =>
            Engine.Live<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static string pending;

        public static Scene GetActiveScene() => active;

        // Done at the end of the frame: every scene object is destroyed and the scene built and woken again.
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending()
        {
            if (pending == null)
                return;
            active.name = pending;
            pending = null;
            Engine.Load(builders[active.name]);
        }
    }
}
