/*
 * Builds a small playable level out of the game's own components and drives it from text on
 * standard input, printing one status line per input line. Stage's static helpers each assemble
 * one kind of object, and Build calls them in turn and returns a Stage that keeps references to
 * the enemy, the pause canvas and the UI labels. Status reads only those references plus the
 * Player-tagged object. Main registers Build as the "Stage1" scene so that a scene load rebuilds
 * the level. Each time the level is rebuilt, Main's stage variable is reassigned, so later Status
 * calls read the new objects and not the destroyed ones.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The engine's part of the first stage: builds the scene's objects from the game's classes, their
/// fields wired as the scripts read them. The tests build their scenes with the same parts.
/// </summary>
public class Stage
{
    /// <summary>
    /// Layer numbers, turned into masks by shifting: for example, 1 &lt;&lt; groundLayer is 1
    /// &lt;&lt; 8, which is 256.
    /// </summary>
    public const int groundLayer = 8, playerLayer = 9, enemyLayer = 10;

    /// <summary>
    /// Filled only by Build and read only by Status; on a Stage made with new alone they stay null.
    /// </summary>
    public GameObject enemy, pausecanvas;
    public Text lifetxt, timetxt, guideTop, guideBottom;

    /// <summary>
    /// Parent is assigned before the local position and scale, so both are taken relative to the
    /// parent, or to the scene root when parent is null.
    /// </summary>
    public static GameObject Part(string name, Vector3 position, Vector3 scale, Transform parent = null)
    {
        GameObject part = new GameObject(name);
        part.transform.parent = parent;
        part.transform.localPosition = position;
        part.transform.localScale = scale;
        return part;
    }

    /// <summary>
    /// One collider per call: a trigger for pickups and volumes, or a solid one for bodies and
    /// ground.
    /// </summary>
    public static Collider Box(GameObject part, bool isTrigger)
    {
        Collider box = part.AddComponent<Collider>();
        box.isTrigger = isTrigger;
        return box;
    }

    /// <summary>
    /// Every body gets a solid collider first, so the Rigidbody always has a shape to collide with.
    /// </summary>
    public static Rigidbody Body(GameObject part)
    {
        Box(part, false);
        return part.AddComponent<Rigidbody>();
    }

    /// <summary>
    /// Three separate AudioSources on the same object, one per sound field, so the sounds can play
    /// independently of one another.
    /// </summary>
    public static HitSoundManager HitSounds(GameObject part)
    {
        HitSoundManager sounds = part.AddComponent<HitSoundManager>();
        sounds.hit = part.AddComponent<AudioSource>();
        sounds.death = part.AddComponent<AudioSource>();
        sounds.deathAlternative = part.AddComponent<AudioSource>();
        return sounds;
    }

    /// <summary>
    /// The block is built once and turned into a prefab, so only its clones take part in the scene.
    /// The generator gets the block and the three dimensions, and the empty Terrain container is
    /// returned; Build ignores the return value.
    /// </summary>
    public static GameObject Ground(int width, int length, int height)
    {
        GameObject block = Part("Block", Vector3.zero, Vector3.one);
        block.layer = groundLayer;
        Body(block);
        block.AddComponent<Ground>();
        GroundGenerator generator = Part("GroundGenerator", Vector3.zero, Vector3.one).AddComponent<GroundGenerator>();
        generator.block = Engine.Prefab(block);
        generator.width = width;
        generator.length = length;
        generator.height = height;
        generator.container = Part("Terrain", Vector3.zero, Vector3.one);
        return generator.container;
    }

    /// <summary>
    /// The item is a trigger holding a T, made a prefab so that it serves only as a template for
    /// equipment and pickups.
    /// </summary>
    public static GameObject Item<T>(string name, Vector3 scale) where T : Component, new()
    {
        GameObject item = Part(name, Vector3.zero, scale);
        Box(item, true);
        item.AddComponent<T>();
        return Engine.Prefab(item);
    }

    /// <summary>
    /// A fighter: body, animator whose attack draws the weapon back and swings it into what stands
    /// in front as it arms it, Man with its checks, Equipment with a sword and a shield,
    /// Destroyable and sounds.
    /// </summary>
    public static Man Fighter(string name, Vector3 position, int layer)
    {
        GameObject body = Part(name, position, Vector3.one);
        body.layer = layer;
        Man man = body.AddComponent<Man>();
        man.rbody = Body(body);
        man.dashForce = 8;
        man.anim = body.AddComponent<Animator>();
        // Setting the "attack" trigger sends LateWeaponActivation to this body 0.1 s later.
        man.anim.events["attack"] = ("LateWeaponActivation", 0.1f);
        man.groundCheck = Part("GroundCheck", new Vector3(0, -0.25f, 0), Vector3.one, body.transform).transform;
        // Both checks test against the ground layer only, 256.
        man.groundMask = 1 << groundLayer;
        man.climbCheck = Part("ClimbCheck", new Vector3(0, 0, 0.6f), Vector3.one, body.transform).transform;
        man.climbMask = 1 << groundLayer;
        ManSoundManager sounds = man.soundcaller = body.AddComponent<ManSoundManager>();
        sounds.jump = body.AddComponent<AudioSource>();
        sounds.land = body.AddComponent<AudioSource>();
        sounds.dash = body.AddComponent<AudioSource>();
        sounds.attack = body.AddComponent<AudioSource>();
        sounds.footsteps.Add(body.AddComponent<AudioSource>());
        man.equip = body.AddComponent<Equipment>();
        man.equip.weapon = Item<Weapon>("Sword", new Vector3(0.2f, 0.2f, 0.6f));
        man.equip.weaponSite = Part("WeaponSite", new Vector3(0.4f, 0, 0.6f), Vector3.one, body.transform).transform;
        Transform site = man.equip.weaponSite;
        // The attack pose, traced with the site at (0.4, 0, 0.6): at 0 s the site jumps to (0.4,
        // 0, 0), pulling the weapon back; at 0.1 s, the same time as the attack event, it returns
        // to (0.4, 0, 0.6). The swing therefore lands as the weapon is activated. This reads the
        // event's time, so the event must be set first.
        man.anim.poses["attack"] = new System.Collections.Generic.List<(string, Vector3, float)> { (site.name, new Vector3(site.localPosition.x, 0, 0), 0), (site.name, site.localPosition, man.anim.events["attack"].time) };
        man.equip.shield = Item<Shield>("Shield", new Vector3(0.8f, 0.8f, 0.2f));
        man.equip.shieldSite = Part("ShieldSite", new Vector3(-0.4f, 0, 0.6f), Vector3.one, body.transform).transform;
        man.equip.weaponPickup = Item<WeaponPickup>("WeaponPickup", Vector3.one);
        man.equip.shieldPickup = Item<ShieldPickup>("ShieldPickup", Vector3.one);
        man.equip.canDropWeapon = true;
        man.equip.canDropShield = true;
        body.AddComponent<Destroyable>().destroyParent = true;
        HitSounds(body);
        return man;
    }

    /// <summary>
    /// The player: a fighter tagged Player on its own layer, moved by PlayerMovement, respawning at
    /// its checkpoint, followed by the camera with its screen effects.
    /// </summary>
    public static Man Player(Vector3 position, PASceneManager sceneManager)
    {
        // Built on the player layer, 9, which is the layer the enemy's target mask looks for.
        Man man = Fighter("Player", position, playerLayer);
        man.gameObject.tag = "Player";
        Respawnable respawnable = man.gameObject.AddComponent<Respawnable>();
        respawnable.canDie = true;
        respawnable.canRespawn = true;
        respawnable.sm = sceneManager;
        PlayerMovement movement = man.gameObject.AddComponent<PlayerMovement>();
        movement.man = man;
        movement.destroyable = man.GetComponent<Destroyable>();
        // The player's Destroyable gets endurance 10 and regen 0.02; the enemy keeps the default
        // endurance.
        movement.destroyable.endurance = 10;
        movement.destroyable.regen = 0.02f;
        // The camera is a separate root object, not a child of the player, so it moves only
        // through CameraFollow.
        GameObject camera = Part("Camera", Vector3.zero, Vector3.one);
        camera.AddComponent<CameraFollow>();
        movement.blur = camera.AddComponent<Blur>();
        movement.mblur = camera.AddComponent<MotionBlur>();
        movement.screeno = camera.AddComponent<ScreenOverlay>();
        return man;
    }

    public static PremanAI Enemy(Vector3 position)
    {
        Man man = Fighter("Preman", position, enemyLayer);
        // Turned 180° about y to face -z, toward the player, who spawns at z 0 while the enemy
        // stands at z 8.
        man.transform.rotation = Quaternion.Euler(0, 180, 0);
        // The enemy fights with the sword only.
        man.equip.shield = null;
        man.GetComponent<Destroyable>().regen = 0.02f;
        PremanAI ai = man.gameObject.AddComponent<PremanAI>();
        ai.man = man;
        // The enemy seeks the player layer: 1 << 9 is 512.
        ai.targets = 1 << playerLayer;
        ai.attackRange = 1.5f;
        ai.detectionRange = 5;
        ai.canWander = false;
        return ai;
    }

    public static CheckPoint CheckPoint(Vector3 position)
    {
        // A 2×2×2 trigger whose glow child starts hidden.
        GameObject point = Part("CheckPoint", position, new Vector3(2, 2, 2));
        Box(point, true);
        CheckPoint checkPoint = point.AddComponent<CheckPoint>();
        checkPoint.glow = Part("Glow", Vector3.zero, Vector3.one, point.transform);
        checkPoint.glow.SetActive(false);
        checkPoint.soundManager = HitSounds(point);
        return checkPoint;
    }

    /// <summary>
    /// Water: a solid bed under a trigger volume, both dooming what they meet.
    /// </summary>
    public static void Water(Vector3 position, Vector3 size)
    {
        GameObject volume = Part("Water", position, size);
        Box(volume, true);
        volume.AddComponent<WaterDoom>();
        // The bed sits half the volume's height plus half its own height below the volume's
        // centre, so the two touch. For example, with centre y -1 and height 3, the bed's centre
        // is at y -3, the bed spans -3.5 to -2.5, and the volume spans -2.5 to 0.5.
        GameObject bed = Part("WaterBed", position - new Vector3(0, size.y / 2 + 0.5f, 0), new Vector3(size.x, 1, size.z));
        Box(bed, false);
        bed.AddComponent<WaterDoom>();
    }

    public static Text Label(string name)
    {
        return Part(name, Vector3.zero, Vector3.one).AddComponent<Text>();
    }

    public static Stage Build()
    {
        Stage stage = new Stage();
        Ground(10, 10, 1);
        PASceneManager scenes = Part("SceneManager", Vector3.zero, Vector3.one).AddComponent<PASceneManager>();
        scenes.stageName = "Stage2";
        // The checkpoint, the player and the guide volume all start at (0, 2, 0), so the player
        // begins inside the checkpoint's and the guide's triggers.
        CheckPoint(new Vector3(0, 2, 0));
        Player(new Vector3(0, 2, 0), scenes);
        stage.enemy = Enemy(new Vector3(0, 2, 8)).gameObject;
        // The water lies to the side of the ground, spanning x from 10 to 14.
        Water(new Vector3(12, -1, 2), new Vector3(4, 3, 14));

        // A free pickup in the level, separate from the pickup prefabs each fighter carries; it
        // holds its own Sword prefab.
        WeaponPickup sword = Part("SwordPickup", new Vector3(-3, 2, 3), Vector3.one).AddComponent<WeaponPickup>();
        Box(sword.gameObject, true);
        sword.weapon = Item<Weapon>("Sword", new Vector3(0.2f, 0.2f, 0.6f));

        GuideScript guide = Part("Guide", new Vector3(0, 2, 0), new Vector3(3, 2, 3)).AddComponent<GuideScript>();
        Box(guide.gameObject, true);
        guide.guideTextTop = stage.guideTop = Label("GuideTop");
        guide.guideTextBottom = stage.guideBottom = Label("GuideBottom");
        guide.texttop = "W A S D to walk, Space to jump";
        guide.textbottom = "Ctrl attack, Alt shield, Shift dash";

        TempDataSaver saver = Part("TempDataSaver", Vector3.zero, Vector3.one).AddComponent<TempDataSaver>();
        // A chained assignment that sets all four flags to true.
        saver.setLife = saver.resetTimer = saver.startTimer = saver.addPlayed = true;
        saver.lifeSetter = 3;
        UIManager ui = Part("UI", Vector3.zero, Vector3.one).AddComponent<UIManager>();
        ui.lifetxt = stage.lifetxt = Label("Lives");
        ui.timetxt = stage.timetxt = Label("Time");
        PAGameManager pause = Part("GameManager", Vector3.zero, Vector3.one).AddComponent<PAGameManager>();
        pause.mouseLocker = true;
        pause.pausecanvas = stage.pausecanvas = Part("PauseCanvas", Vector3.zero, Vector3.one);
        MusicPlayer music = Part("Music", Vector3.zero, Vector3.one).AddComponent<MusicPlayer>();
        music.music = music.gameObject.AddComponent<AudioSource>();

        // The finish trigger sits at z 9, just behind the enemy at z 8.
        GameObject finish = Part("Finish", new Vector3(0, 2, 9), new Vector3(3, 2, 1));
        Box(finish, true);
        finish.AddComponent<FinishPoint>().sm = scenes;
        return stage;
    }

    /// <summary>
    /// One status line, read from the game's state: the Player-tagged object and the labels.
    /// </summary>
    public string Status()
    {
        // Without the lives label, because the Stage was never built or its objects are gone, only
        // the scene name is reported.
        if (!lifetxt)
        {
            return $"scene {SceneManager.loadedScene}";
        }
        // The player is found by tag on each call rather than kept as a reference, so the object
        // that currently holds the tag is the one reported.
        GameObject current = GameObject.FindGameObjectWithTag("Player");
        string body = "player gone";
        if (current != null)
        {
            Equipment equip = current.GetComponent<Equipment>();
            // If the player has no Destroyable, the damage value prints as empty.
            body = $"player {current.transform.position} damage {current.GetComponent<Destroyable>()?.CheckDamage():F2} weapon {Held(equip.weapon)} shield {Held(equip.shield)}";
        }
        // The enemy shows as "broken" once it or its Destroyable no longer exists.
        Destroyable preman = enemy ? enemy.GetComponent<Destroyable>() : null;
        body += $" | preman {(preman ? $"{enemy.transform.position} damage {preman.CheckDamage():F2}" : "broken")}";
        // "paused" is reported only while the pause canvas exists and is active.
        return $"{body} | lives {lifetxt.text} time {timetxt.text} | guide \"{guideTop.text}\" \"{guideBottom.text}\" | {(pausecanvas && pausecanvas.activeSelf ? "paused" : "playing")} | scene {SceneManager.loadedScene}";
    }

    static string Held(GameObject item)
    {
        // The "(Clone)" suffix is removed, so a cloned Sword prints as "Sword".
        return item != null ? item.name.Replace("(Clone)", "") : "none";
    }
}

public static class Program
{
    /// <summary>
    /// Each input line is one frame's held keys by KeyCode name, with an optional mouse move per
    /// frame (m5) and repeat count (x10); a line starting with # is a comment.
    /// </summary>
    public static void Main()
    {
        // The engine is reset before the first build, so the level starts from an empty scene with
        // fresh clocks and input.
        Engine.Reset();
        Stage stage = Stage.Build();
        // The lambda writes the captured variable, so after a reload of "Stage1", Status reads the
        // rebuilt level.
        SceneManager.scenes["Stage1"] = () => stage = Stage.Build();
        SceneManager.loadedScene = "Stage1";
        string line;
        // The loop ends at the end of input or once the game asks to quit.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.StartsWith("#"))
            {
                continue;
            }
            // Each line defaults to one frame and no mouse movement; the key set is also new for
            // each line.
            int frames = 1;
            Input.mouseMove = 0;
            var keys = new System.Collections.Generic.List<KeyCode>();
            foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // For example, "x10" repeats this line's keys for 10 frames. A bare "x", or one
                // followed by something other than a number, falls through to the key check. A
                // word made only of digits parses as a KeyCode number.
                if (word[0] == 'x' && int.TryParse(word.Substring(1), out int count))
                {
                    frames = count;
                }
                else if (word[0] == 'm' && float.TryParse(word.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float move))
                {
                    Input.mouseMove = move;
                }
                else if (Enum.TryParse(word, out KeyCode key))
                {
                    keys.Add(key);
                }
                else
                {
                    Console.WriteLine($"unknown key {word}");
                }
            }
            // The same keys are held on every frame, and each frame ends with the previous keys
            // equal to the held ones. So with "Space x3", only the first frame sees Space go down.
            // A second jump needs a line without Space in between.
            for (int i = 0; i < frames && !Application.quitRequested; i++)
            {
                Input.Hold(keys.ToArray());
                Engine.Step();
            }
            // The line is padded to 24 characters, and the status is printed once per line, after
            // all its frames.
            Console.WriteLine($"{line,-24} {stage.Status()}");
        }
    }
}
