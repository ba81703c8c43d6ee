// Stand-in for the Unity engine (UnityEngine.dll): scene management. Scenes are built by code that the host
// registered with EngineHost.RegisterScene.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal Scene(string name)
    {
        this.name = name;
    }

    public string name { get; }
}

public enum LoadSceneMode
{
    Single
}

public static class SceneManager
{
    internal static UnityAction<Scene, LoadSceneMode> Loaded;
    internal static UnityAction<Scene> Unloaded;
    internal static Scene Active;

    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded
    {
        add => Loaded += value;
        remove => Loaded -= value;
    }

    public static event UnityAction<Scene> sceneUnloaded
    {
        add => Unloaded += value;
        remove => Unloaded -= value;
    }

    /// <summary>Loads the scene at the start of the next frame, as Unity does.</summary>
    public static void LoadScene(string sceneName) => EngineHost.QueueScene(sceneName);
}
