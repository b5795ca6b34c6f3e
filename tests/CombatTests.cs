/*
 * Drives combat through Play and Stage scenes frame by frame. Each test builds a player or a bare
 * floor, places Destroyable dummies, and presses keys or calls Break directly. It then reads the
 * result from CheckDamage, rigidbody velocities, sound sources and the loaded scene. Every test
 * begins with Play.Fresh, either directly or through Play.Player, so the engine scene and the
 * static TempDataSaver values start over each time.
 */
using UnityEngine;
using Xunit;

public class CombatTests
{
    [Fact]
    public void MeleeAttackArmsTheSwordFromTheAnimationThenDisarms()
    {
        Man man = Play.Player();
        Destroyable dummy = Play.Dummy(new Vector3(0.4f, 1, 1.2f));
        // An idle frame runs first, which instantiates the equipped sword as EquipmentTests
        // checks. The attack key is pressed only on the next frame.
        Play.Frames(1);
        Play.Frames(1, KeyCode.LeftControl);
        Assert.True(man.anim.GetBool("attack"));
        Assert.Equal(1, man.anim.GetFloat("attackspeed"));
        Assert.True(man.soundcaller.attack.isPlaying);
        // The dummy is in reach from the start, yet no damage lands on the press frame. The hit
        // only counts once the animation arms the sword.
        Assert.Equal(0, dummy.CheckDamage());

        Play.Frames(6);
        // Six frames into the swing, the armed sword has dealt 3 damage and pushed the dummy 3
        // forward and 0.6 upward.
        Assert.Equal(3, dummy.CheckDamage());
        Play.Near(new Vector3(0, 0.6f, 3), dummy.GetComponent<Rigidbody>().velocity);
        Assert.True(dummy.GetComponent<HitSoundManager>().hit.isPlaying);

        // After the swing, the dummy is moved out of reach and back so that it enters the sword
        // again. Damage staying at 3 shows the disarmed sword no longer hits.
        Play.Frames(20);
        dummy.transform.position = new Vector3(0.4f, 1, 3);
        Play.Frames(1);
        dummy.transform.position = new Vector3(0.4f, 1, 1.2f);
        Play.Frames(1);
        Assert.Equal(3, dummy.CheckDamage());
    }

    [Fact]
    public void RangedWeaponShootsAmmoThatPushesAndBreaks()
    {
        Man man = Play.Player();
        Weapon gun = man.equip.weapon.GetComponent<Weapon>();
        // Making the equipped weapon ranged makes the attack spawn a shot under objectContainer.
        // The test reads that shot back as the container's first child.
        gun.isRange = true;
        GameObject bolt = Stage.Part("Bolt", Vector3.zero, new Vector3(0.2f, 0.2f, 0.2f));
        // With gravity off, the shot keeps the straight +z velocity checked below all the way to
        // the dummy at z 4.
        Stage.Body(bolt).useGravity = false;
        bolt.AddComponent<Ammo>();
        gun.ammo = Engine.Prefab(bolt);
        man.equip.objectContainer = new GameObject("Shots");
        Destroyable dummy = Play.Dummy(new Vector3(0.4f, 1, 4));
        Play.Frames(1);
        Play.Frames(1, KeyCode.LeftControl);
        Play.Frames(5);

        Transform shot = man.equip.objectContainer.transform.GetChild(0);
        // The expected shot has a lifetime of range / 2. It starts 0.4 to the right of the player,
        // 1.6 ahead and at height 1, and moves along +z at speed range.
        Assert.Equal(gun.range / 2, shot.GetComponent<Ammo>().lifetime);
        Play.Near(new Vector3(0.4f, 1, 1.6f), shot.position);
        Play.Near(new Vector3(0, 0, gun.range), shot.GetComponent<Rigidbody>().velocity);
        // Waits at most 20 frames for the shot to cover the 2.4 between z 1.6 and the dummy at z
        // 4. The loop stops at the first frame that shows damage.
        for (int frames = 0; frames < 20 && dummy.CheckDamage() == 0; frames++)
        {
            Play.Frames(1);
        }
        Assert.Equal(2, dummy.CheckDamage());
        float force = shot.GetComponent<Ammo>().force;
        // The push is the ammo's force forward plus a fifth of it upward. For example, force 10
        // gives (0, 2, 10).
        Play.Near(new Vector3(0, force / 5, force), dummy.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void AmmoPastItsLifetimeNeitherPushesNorBreaks()
    {
        // There is no player here: the bolt and the dummy stand alone on the floor.
        Play.Fresh();
        GameObject bolt = Stage.Part("Bolt", new Vector3(0, 1, 0), Vector3.one);
        Stage.Body(bolt).useGravity = false;
        // With a 0.1 lifetime and no velocity, the bolt hangs in place. Six frames pass before the
        // dummy is moved onto it, so contact comes only after the lifetime has run out.
        bolt.AddComponent<Ammo>().SetLifetime(0.1f);
        Destroyable dummy = Play.Dummy(new Vector3(0, 1, 3));
        Play.Frames(6);
        dummy.transform.position = new Vector3(0, 1, 0.5f);
        Play.Frames(1);
        Assert.Equal(0, dummy.CheckDamage());
        Assert.Equal(0, dummy.GetComponent<Rigidbody>().velocity.z);
    }

    [Fact]
    public void BreakingReleasesPiecesAndLeavesAnInertShell()
    {
        Play.Fresh();
        Destroyable crate = Play.Dummy(new Vector3(0, 3, 0));
        // Endurance 5 means the first Break(3) only damages the crate. The second one brings
        // damage to 6 and breaks it.
        crate.endurance = 5;
        crate.container = new GameObject("Debris").transform;
        GameObject plank = Stage.Part("Plank", new Vector3(0.2f, 0, 0), new Vector3(0.3f, 0.3f, 0.3f), crate.transform);
        // The plank's box starts disabled so that breaking must turn it on. Paint gets no
        // Stage.Box at all.
        Stage.Box(plank, false).enabled = false;
        GameObject paint = Stage.Part("Paint", Vector3.zero, Vector3.one, crate.transform);
        Play.Frames(1);

        crate.Break(3);
        Assert.Equal(3, crate.CheckDamage());
        Assert.True(crate.GetComponent<HitSoundManager>().hit.isPlaying);
        crate.Break(3);
        // On breaking, both children move under the debris container. Only the plank, which has a
        // box, gains a Rigidbody of childObjectMass, while paint stays without one.
        Assert.Same(crate.container, plank.transform.parent);
        Assert.Same(crate.container, paint.transform.parent);
        Assert.True(plank.GetComponent<Collider>().enabled);
        Assert.Equal(crate.childObjectMass, plank.GetComponent<Rigidbody>().mass);
        Assert.Null(paint.GetComponent<Rigidbody>());
        Assert.True(crate.GetComponent<HitSoundManager>().death.isPlaying);

        // The reference is kept to show that, one frame later, the GameObject survives as a shell
        // with its body, collider and Destroyable removed.
        GameObject shell = crate.gameObject;
        Play.Frames(1);
        Assert.True(shell != null);
        Assert.Null(shell.GetComponent<Rigidbody>());
        Assert.Null(shell.GetComponent<Collider>());
        Assert.Null(shell.GetComponent<Destroyable>());
        Assert.True(plank.transform.position.y < 3.2f);
    }

    [Fact]
    public void DamageRegeneratesAndResistanceNeverMakesItNegative()
    {
        Play.Fresh();
        Destroyable wall = Play.Dummy(Vector3.zero);
        // Each blow loses the resistance of 2, and each frame removes regen 0.5, with damage
        // clamped at zero. Break(1) leaves 0 and Break(4) leaves 2. One frame then gives 1.5, and
        // five more would reach -1 but stop at 0.
        wall.resistance = 2;
        wall.regen = 0.5f;
        wall.Break(1);
        Assert.Equal(0, wall.CheckDamage());
        wall.Break(4);
        Assert.Equal(2, wall.CheckDamage());
        Play.Frames(1);
        Assert.Equal(1.5f, wall.CheckDamage());
        Play.Frames(5);
        Assert.Equal(0, wall.CheckDamage());
    }

    [Fact]
    public void AShieldStrongerThanTheBlowTakesNoPushAndNoDamage()
    {
        Man man = Play.Player();
        GameObject sword = Stage.Part("Sword", new Vector3(0, 1, 3), Vector3.one);
        // The trigger sword is activated on its own, with no holder.
        Stage.Box(sword, true);
        sword.AddComponent<Weapon>().ActivateWeapon();
        // The shield is raised for two frames before the sword is moved onto the player, so the
        // blow meets the raised shield.
        Play.Frames(2, KeyCode.LeftAlt);
        sword.transform.position = new Vector3(0.5f, 1, 0.5f);
        Play.Frames(1, KeyCode.LeftAlt);
        Assert.Equal(0, man.GetComponent<Destroyable>().CheckDamage());
        Assert.Equal(Vector3.zero.ToString(), man.rbody.velocity.ToString());
        // The hit sound still plays even though neither push nor damage gets through.
        Assert.True(man.GetComponent<HitSoundManager>().hit.isPlaying);
    }

    [Fact]
    public void ABrokenRespawnableComesBackAtItsCheckpointForALife()
    {
        Man man = Play.Player();
        // Stepping onto the checkpoint and back makes it the spawn before the player is broken
        // away from it.
        Stage.CheckPoint(new Vector3(0, 1, 5));
        man.transform.position = new Vector3(0, 1, 5);
        Play.Frames(1);
        man.transform.position = new Vector3(0, 1, 0);
        Play.Frames(1);
        // Break(10) takes one of the three lives Fresh sets, at once. The player object is gone
        // the next frame, and within 100 frames an undamaged copy tagged Player appears at the
        // checkpoint.
        man.GetComponent<Destroyable>().Break(10);
        Assert.Equal(2, TempDataSaver.life);
        Play.Frames(1);
        Assert.True(man == null);
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
        Play.Frames(100);
        GameObject copy = GameObject.FindGameObjectWithTag("Player");
        Play.Near(new Vector3(0, 1, 5), copy.transform.position);
        Assert.Equal(0, copy.GetComponent<Destroyable>().CheckDamage());

        // With no lives left, breaking the copy loads QuestFailed instead of respawning.
        TempDataSaver.life = 0;
        copy.GetComponent<Destroyable>().Break(10);
        Play.Frames(1);
        Assert.Equal("QuestFailed", UnityEngine.SceneManagement.SceneManager.loadedScene);
    }
}
