/*
 * Checks the world around the player. It covers checkpoints and water that return things or
 * destroy them, the spawner's timed launches, generated ground blocks and the following camera. It
 * also covers scene loads from the finish point and the menu, and guide texts shown inside a
 * trigger. Objects are placed with Stage, the player is moved by setting its transform, and time
 * advances with Play.Frames.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldTests
{
    [Fact]
    public void CheckPointsTakeTheSpawnAndWaterSendsBackToIt()
    {
        Man man = Play.Player();
        Respawnable respawnable = man.GetComponent<Respawnable>();
        CheckPoint first = Stage.CheckPoint(new Vector3(0, 1, 0));
        CheckPoint second = Stage.CheckPoint(new Vector3(0, 1, 5));
        Stage.Water(new Vector3(30, -1, 0), new Vector3(4, 3, 4));
        Play.Frames(1);
        // The first checkpoint is where the player stands, so one frame makes it the spawn, lights
        // its glow and plays its sound.
        Assert.Same(first.transform, respawnable.spawnPosition);
        Assert.True(first.glow.activeSelf);
        Assert.True(first.soundManager.hit.isPlaying);

        man.transform.position = new Vector3(0, 1, 5);
        Play.Frames(1);
        // Touching the second checkpoint moves the spawn there and turns the first glow off.
        Assert.Same(second.transform, respawnable.spawnPosition);
        Assert.False(first.glow.activeSelf);
        Assert.True(second.glow.activeSelf);

        man.transform.position = new Vector3(30, 1, 0);
        Play.Frames(20);
        Assert.True(man.GetComponent<HitSoundManager>().deathAlternative.isPlaying);
        // Sinking is slowed. The bound is free fall over 20 frames, −9.81 × 20 × 0.02 = −3.924,
        // plus an upward 5 over 19 frames, +1.9, less 0.01. Velocity must therefore stay above
        // −2.034.
        Assert.True(man.rbody.velocity.y > -9.81f * 20 * 0.02f + 5 * 19 * 0.02f - 0.01f);
        Play.Frames(80);
        // After 100 frames in all, the player has lost one of three lives and stands back at the
        // second checkpoint, above the floor.
        Assert.Equal(2, TempDataSaver.life);
        Assert.Equal(5, man.transform.position.z, 1);
        Assert.True(man.transform.position.y > 0.9f);
    }

    [Fact]
    public void WaterDestroysWhatCannotRespawnInOrderOfArrivalAndFailsWithNoLives()
    {
        Man man = Play.Player();
        Stage.Water(new Vector3(30, -1, 0), new Vector3(4, 3, 4));
        Destroyable first = Play.Dummy(new Vector3(30, -1.5f, 0));
        // The second dummy enters 50 frames after the first and is a Respawnable allowed to die.
        Play.Frames(50);
        Destroyable second = Play.Dummy(new Vector3(31, -1.5f, 1));
        second.gameObject.AddComponent<Respawnable>().canDie = true;
        // At 300 frames in, the first dummy is gone while the second, only 250 frames in, remains.
        // Fifty frames later the second is gone too, so each goes between 250 and 300 frames after
        // entering.
        Play.Frames(250);
        Assert.True(first == null);
        Assert.True(second != null);
        Play.Frames(50);
        Assert.True(second == null);

        TempDataSaver.life = 0;
        // The spawn is set to the player's own transform and lives to 0. Dropping into the water
        // then ends in QuestFailed within 100 frames.
        man.GetComponent<Respawnable>().spawnPosition = man.transform;
        man.transform.position = new Vector3(30, 1, 0);
        Play.Frames(100);
        Assert.Equal("QuestFailed", SceneManager.loadedScene);
    }

    [Fact]
    public void SpawnerLaunchesFromItsPoolInTurnWhileActive()
    {
        Play.Fresh();
        Spawner spawner = Stage.Part("Spawner", new Vector3(0, 10, 0), Vector3.one).AddComponent<Spawner>();
        spawner.spawnLocation = Stage.Part("Mouth", new Vector3(0, 0, 2), Vector3.one, spawner.transform).transform;
        spawner.parent = new GameObject("Spawned");
        spawner.launchForce = 3;
        // With spawnTime 0.5, nothing appears in 25 frames and the first launch comes on the 26th.
        // With randomSpawn off, the order starts at Gem, the second pool entry, and then Rock.
        spawner.spawnTime = 0.5f;
        spawner.randomSpawn = false;
        GameObject rock = Stage.Part("Rock", Vector3.zero, Vector3.one);
        Stage.Body(rock);
        spawner.objectPool.Add(Engine.Prefab(rock));
        spawner.objectPool.Add(Engine.Prefab(Stage.Part("Gem", Vector3.zero, Vector3.one)));
        Play.Frames(25);
        Assert.Equal(0, spawner.parent.transform.childCount);
        Play.Frames(1);
        Assert.Equal("Gem(Clone)", spawner.parent.transform.GetChild(0).name);
        Play.Frames(25);
        Transform launched = spawner.parent.transform.GetChild(1);
        Assert.Equal("Rock(Clone)", launched.name);
        // Launches start at the mouth's world position (0, 10, 2) and move along +z at 6 for
        // launchForce 3.
        Play.Near(new Vector3(0, 10, 2), launched.position);
        Play.Near(new Vector3(0, 0, 6), launched.GetComponent<Rigidbody>().velocity);

        // While inactive, the spawner adds nothing over 50 frames, which is twice the launch
        // interval.
        spawner.isActive = false;
        Play.Frames(50);
        Assert.Equal(2, spawner.parent.transform.childCount);
    }

    [Fact]
    public void GroundGeneratorBuildsKinematicBlocksIntoItsContainer()
    {
        Engine.Reset();
        GameObject terrain = Stage.Ground(4, 2, 1);
        Engine.Step();
        // Ground(4, 2, 1) yields 6 × 3 + 4 × 3 = 30 kinematic blocks. The first is at (−2, 0, −1)
        // and the last, index 29, is at (1, 1, 1).
        Assert.Equal(6 * 3 + 4 * 3, terrain.transform.childCount);
        foreach (Transform block in terrain.transform)
        {
            Assert.True(block.GetComponent<Rigidbody>().isKinematic);
        }
        Play.Near(new Vector3(-2, 0, -1), terrain.transform.GetChild(0).position);
        Play.Near(new Vector3(1, 1, 1), terrain.transform.GetChild(29).position);
    }

    [Fact]
    public void CameraFindsThePlayerAndFollowsBehindIt()
    {
        Play.Fresh();
        CameraFollow follow = Stage.Part("Camera", Vector3.zero, Vector3.one).AddComponent<CameraFollow>();
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter printed = new System.IO.StringWriter();
        // Console output is captured over the frames without a player, to check that the search
        // for one prints nothing.
        System.Console.SetOut(printed);
        Play.Frames(30);
        System.Console.SetOut(console);
        Assert.True(follow.target == null);
        Assert.Equal("", printed.ToString());
        Man man = Stage.Player(new Vector3(0, 1, 0), null);
        // The player faces +x (yaw 90). After 25 frames the camera has found it and turned only
        // partway, with yaw strictly between 0 and 90.
        man.transform.rotation = Quaternion.Euler(0, 90, 0);
        Play.Frames(25);
        Assert.Same(man.transform, follow.target);
        float yaw = follow.transform.eulerAngles.y;
        Assert.True(yaw > 0 && yaw < 90);
        // The camera is expected distance behind along its own yaw and height above the player,
        // not behind the player's facing.
        Play.Near(man.transform.position - Quaternion.Euler(0, yaw, 0) * Vector3.forward * follow.distance + Vector3.up * follow.height, follow.transform.position);
    }

    [Fact]
    public void FinishPointAndMenuButtonsLoadTheirScenes()
    {
        Man man = Play.Player();
        PASceneManager scenes = Play.All<PASceneManager>()[0];
        scenes.stageName = "Stage2";
        GameObject finish = Stage.Part("Finish", new Vector3(0, 1, 3), Vector3.one);
        Stage.Box(finish, true);
        finish.AddComponent<FinishPoint>().sm = scenes;
        bool built = false;
        // A builder registered under Stage2 lets the test see the scene actually built on load.
        SceneManager.scenes["Stage2"] = () => built = true;
        Play.Frames(1);
        Assert.Null(SceneManager.loadedScene);
        man.transform.position = new Vector3(0, 1, 3);
        Play.Frames(1);
        Assert.Equal("Stage2", SceneManager.loadedScene);
        Assert.True(built);
        // The load destroys the player from the old scene.
        Assert.True(man == null);

        // ChangeScene loads by name on the following frame.
        new GameObject("Menu").AddComponent<PASceneManager>().ChangeScene("Story");
        Play.Frames(1);
        Assert.Equal("Story", SceneManager.loadedScene);
    }

    [Fact]
    public void GuideShowsItsTextsWhileThePlayerIsInsideAndOnceIfNotPersistent()
    {
        Man man = Play.Player();
        GuideScript guide = Stage.Part("Guide", new Vector3(0, 1, 3), Vector3.one).AddComponent<GuideScript>();
        Stage.Box(guide.gameObject, true);
        guide.guideTextTop = Stage.Label("Top");
        guide.guideTextBottom = Stage.Label("Bottom");
        guide.texttop = "jump";
        guide.textbottom = "Space";
        // The guide is not persistent, so its texts show while the player is inside, clear on
        // leaving, and stay empty on re-entry.
        guide.isPersistant = false;
        Play.Frames(1);
        Assert.Equal("", guide.guideTextTop.text);
        man.transform.position = new Vector3(0, 1, 3);
        Play.Frames(1);
        Assert.Equal("jump", guide.guideTextTop.text);
        Assert.Equal("Space", guide.guideTextBottom.text);
        man.transform.position = new Vector3(0, 1, 6);
        Play.Frames(1);
        Assert.Equal("", guide.guideTextTop.text);
        Assert.Equal("", guide.guideTextBottom.text);
        man.transform.position = new Vector3(0, 1, 3);
        Play.Frames(1);
        Assert.Equal("", guide.guideTextTop.text);
    }
}
