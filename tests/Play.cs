using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: a fresh scene on a floor, keys held for a number of frames.
/// </summary>
static class Play
{
    public static void Fresh()
    {
        Engine.Reset();
        TempDataSaver.topTime = -1;
        TempDataSaver.totalPlayed = TempDataSaver.curTime = 0;
        TempDataSaver.life = 3;
        TempDataSaver.music = TempDataSaver.ambient = TempDataSaver.sfx = true;
        GameObject floor = Stage.Part("Floor", Vector3.zero, new Vector3(40, 1, 40));
        floor.layer = Stage.groundLayer;
        Stage.Box(floor, false);
    }

    /// <summary>
    /// A player standing on the floor at the origin, facing +z.
    /// </summary>
    public static Man Player()
    {
        Fresh();
        return Stage.Player(new Vector3(0, 1, 0), Stage.Part("Scenes", Vector3.zero, Vector3.one).AddComponent<PASceneManager>());
    }

    public static void Frames(int count, params KeyCode[] keys)
    {
        for (int i = 0; i < count; i++)
        {
            Input.Hold(keys);
            Engine.Step();
        }
    }

    /// <summary>
    /// A breakable body that keeps its damage, with hit sounds.
    /// </summary>
    public static Destroyable Dummy(Vector3 position)
    {
        GameObject dummy = Stage.Part("Dummy", position, Vector3.one);
        Stage.Body(dummy);
        Stage.HitSounds(dummy);
        Destroyable destroyable = dummy.AddComponent<Destroyable>();
        destroyable.endurance = 100;
        destroyable.regen = 0;
        return destroyable;
    }

    public static T[] All<T>()
    {
        return Object.FindObjectsOfType(typeof(GameObject)).Select(o => ((GameObject)o).GetComponent<T>()).Where(c => c != null).ToArray();
    }

    public static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, was {actual}");
    }
}
