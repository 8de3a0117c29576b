// Stand-in for Unity's scene loading (UnityEngine.SceneManagement, AsyncOperation): a scene is a name whose root
// objects the host creates through EngineHost.SceneRoots; loads happen at the end of a frame.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        float progressValue;

        // A bare operation (as `new AsyncOperation()`) is already done.
        public AsyncOperation() : this(true) { }
        internal AsyncOperation(bool done)
        {
            this.done = done;
            progressValue = done ? 1f : 0f;
        }
        internal void Finish()
        {
            done = true;
            progressValue = 1f;
        }
        public bool isDone => done;
        public float progress => progressValue;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(EngineHost.activeScene);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.RequestLoad(sceneName, mode, false);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => EngineHost.RequestLoad(sceneName, mode, true);
    }
}
