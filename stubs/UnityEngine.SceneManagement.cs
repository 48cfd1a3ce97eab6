// A plain stand-in for Unity's scene loading (UnityEngine.SceneManagement): only what the menu calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation { sceneName = sceneName };
            loading.Add(operation);
            return operation;
        }

        // Each frame a load climbs and holds at 0.9 while its activation is held back; once allowed,
        // it completes and the scene that was open is unloaded.
        internal static void Step()
        {
            foreach (AsyncOperation operation in loading.ToArray())
            {
                operation.progress = Math.Min(0.9f, operation.progress + Time.deltaTime / 2);
                if (operation.progress < 0.9f || !operation.allowSceneActivation)
                    continue;
                operation.progress = 1;
                EngineLoop.UnloadScene();
                Debug.Log("Scene \"" + operation.sceneName + "\" is loaded.");
            }
        }
    }
}
