using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game for a test through the example's own scene builder.</summary>
public static class Play
{
    /// <summary>An empty engine and empty prefs, the scenes registered, a fixed seed.</summary>
    public static void Reset()
    {
        Engine.Reset();
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-test-prefs.txt");
        PlayerPrefs.DeleteAll();
        Random.InitState(7);
        Scenes.Register();
    }

    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step(Host.frameTime);
    }

    /// <summary>From the title, as a player starts it: Joystick1Button1 for dominion, else Joystick1Button0.</summary>
    /// <summary>"Main" is built and has not run a frame yet.</summary>
    public static GameManager StartGame(bool dominion = false)
    {
        Load("Title");
        Host.Run(dominion ? "0.02 Joystick1Button1" : "0.02 Joystick1Button0");
        return Manager;
    }

    public static GameManager Manager => GameObject.Find("GameManager").GetComponent<GameManager>();
    public static GameObject Get(string name) => GameObject.Find(name);
}
