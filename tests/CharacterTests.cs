/*
 * Builds small scenes with the Play and Stage helpers, runs Play.Frames, and then asserts on
 * positions, facings, animator flags, sound sources and the damage read through CheckDamage. The
 * scenes cover PremanAI and DragossAI enemies and DragossBall projectiles. Facing turns "looks at
 * the target" into a number, so facing and fleeing can be checked with a threshold near 1 or -1.
 * Dragon and Ball assemble a Dragoss from hand-placed parts; Dragon uses a Ball copy registered
 * through Engine.Prefab as the dragon's dragossBall. Most tests that do not call Play.Player start
 * with Play.Fresh before building anything.
 */
using UnityEngine;
using Xunit;

public class CharacterTests
{
    /// <summary>
    /// Returns the cosine between self's forward and the direction to the target with its height
    /// dropped, so only the horizontal turn counts. For a forward of (0,0,1) and a target offset of
    /// (3,5,4), the flat direction is (0.6,0,0.8), giving 0.8.
    /// </summary>
    static float Facing(Transform self, Transform target)
    {
        Vector3 to = target.position - self.position;
        return Vector3.Dot(self.forward, new Vector3(to.x, 0, to.z).normalized);
    }

    [Fact]
    public void PremanTurnsToItsTargetChasesAndAttacks()
    {
        Man player = Play.Player();
        PremanAI ai = Stage.Enemy(new Vector3(3, 1, 4));
        ai.willDash = true;
        // Its own layer among the targets: it still finds the player, not itself.
        ai.targets |= 1 << Stage.enemyLayer;
        Play.Frames(20);
        Assert.True(Facing(ai.transform, player.transform) > 0.99f);
        Assert.True(Vector3.Distance(ai.transform.position, player.transform.position) < 4.5f);
        // No dash sound after twenty frames, but one after a hundred, so the dash starts somewhere
        // in frames 21 to 100.
        Assert.False(ai.man.soundcaller.dash.isPlaying);
        Play.Frames(80);
        Assert.True(ai.man.soundcaller.dash.isPlaying);
        Assert.True(ai.man.anim.GetBool("attack"));
        // The enemy ends up between 0.99 and 1.1 from the player, close enough for the attack that
        // the damage check below expects.
        Assert.InRange(Vector3.Distance(ai.transform.position, player.transform.position), 0.99f, 1.1f);
        Assert.True(player.GetComponent<Destroyable>().CheckDamage() > 0);
    }

    [Fact]
    public void PremanFleesWandersStandsAndWaitsWhilePaused()
    {
        Man player = Play.Player();
        PremanAI ai = Stage.Enemy(new Vector3(0, 1, 4));
        ai.willFlee = true;
        ai.useShield = true;
        ai.wanderRange = 1;
        Play.Frames(65);
        // A value below -0.99 means it has turned its back to the player. The z check shows it
        // moved past its start of 4, away from the player.
        Assert.True(Facing(ai.transform, player.transform) < -0.99f);
        Assert.True(ai.transform.position.z > 4.5f);
        Assert.True(ai.man.anim.GetBool("shield"));

        player.transform.position = new Vector3(0, 1, -15);
        // One frame after the player is moved to z = -15, both the shield and walk flags are
        // already off.
        Play.Frames(1);
        Assert.False(ai.man.anim.GetBool("shield"));
        Assert.False(ai.man.anim.GetBool("walk"));
        ai.canWander = true;
        float yaw = ai.transform.eulerAngles.y;
        Play.Frames(9);
        Assert.True(ai.man.anim.GetBool("walk"));
        // With canWander set, the yaw must hold for nine frames of walking and change on the
        // tenth, which pins the wander turn to that exact frame.
        Assert.Equal(yaw, ai.transform.eulerAngles.y, 2);
        Play.Frames(1);
        Assert.NotEqual(yaw, ai.transform.eulerAngles.y, 2);

        Quaternion facing = ai.transform.rotation;
        // DontRequireReceiver means a missing PauseGame handler prints nothing. The player is then
        // put back in front of the enemy, and the asserts expect neither a turn nor real movement
        // over thirty frames.
        ai.gameObject.SendMessage("PauseGame", SendMessageOptions.DontRequireReceiver);
        player.transform.position = new Vector3(0, 1, 4);
        Play.Frames(30);
        Assert.Equal(facing.eulerAngles.y, ai.transform.eulerAngles.y, 3);
        Assert.True(ai.man.rbody.velocity.magnitude < 1);
    }

    static DragossAI Dragon(Vector3 position)
    {
        GameObject body = Stage.Part("Dragoss", position, Vector3.one);
        Dragoss dragoss = body.AddComponent<Dragoss>();
        dragoss.rbody = Stage.Body(body);
        dragoss.anim = body.AddComponent<Animator>();
        dragoss.neck = Stage.Part("Neck", new Vector3(0, 0.5f, 0.5f), Vector3.one, body.transform);
        dragoss.head = Stage.Part("Head", new Vector3(0, 0, 0.5f), Vector3.one, dragoss.neck.transform);
        dragoss.shootPoint = Stage.Part("Mouth", new Vector3(0, 0, 1), Vector3.one, dragoss.head.transform).transform;
        dragoss.groundCheck = Stage.Part("Feet", new Vector3(0, -0.5f, 0), Vector3.one, body.transform).transform;
        dragoss.groundMask = 1 << Stage.groundLayer;
        // The ball is built at the origin and handed to Engine.Prefab, since a new GameObject
        // starts out in the scene.
        dragoss.dragossBall = Ball(Vector3.zero);
        Engine.Prefab(dragoss.dragossBall);
        DragossAI ai = body.AddComponent<DragossAI>();
        ai.dragoss = dragoss;
        ai.targets = 1 << Stage.playerLayer;
        return ai;
    }

    static GameObject Ball(Vector3 position)
    {
        GameObject ball = Stage.Part("Ball", position, Vector3.one);
        DragossBall fire = ball.AddComponent<DragossBall>();
        fire.rbody = Stage.Body(ball);
        fire.col = ball.GetComponent<Collider>();
        fire.lite = ball.AddComponent<Light>();
        fire.trail = ball.AddComponent<TrailRenderer>();
        fire.hitSound = Stage.HitSounds(ball);
        return ball;
    }

    [Fact]
    public void DragonFliesToItsTargetAndShootsEveryHundredFrames()
    {
        Man player = Play.Player();
        DragossAI ai = Dragon(new Vector3(0, 4, -20));
        ai.gameObject.layer = Stage.enemyLayer;
        ai.targets |= 1 << Stage.enemyLayer;
        Play.Frames(1);
        Assert.True(ai.dragoss.anim.GetBool("flying"));
        Assert.False(ai.dragoss.rbody.useGravity);
        Play.Frames(99);
        Assert.True(Facing(ai.transform, player.transform) > 0.99f);
        Assert.InRange(ai.transform.position.y, 5.9f, 6.1f);
        Assert.True(ai.transform.position.z > -12);
        // One frame plus ninety-nine makes a hundred with no ball yet; the first ball appears on
        // frame 101. A hundred more frames must add at least one more.
        Assert.Empty(Play.All<DragossBall>());
        Play.Frames(1);
        DragossBall ball = Assert.Single(Play.All<DragossBall>());
        Assert.True(ai.dragoss.anim.GetBool("shoot"));
        // The ball's lifetime is expected to be between 1.3 and 1.6 when it is shot, and it must
        // be climbing.
        Assert.True(ball.lifetime > 1.3f && ball.lifetime < 1.6f);
        Assert.True(ball.rbody.velocity.y > 0);
        Play.Frames(100);
        Assert.True(Play.All<DragossBall>().Length > 1);

        // Only its own collider left in range: no target, so it stops chasing.
        ai.detectionRange = 1;
        Vector3 position = ai.transform.position;
        Play.Frames(10);
        Play.Near(position, ai.transform.position);
    }

    [Fact]
    public void DragonWithoutTargetLandsNearGroundElseKeepsFlying()
    {
        // No player is made here. With nothing to chase, the dragon at y = 2 turns gravity on and
        // stops flying, while the one at y = 9 keeps flying.
        Play.Fresh();
        DragossAI low = Dragon(new Vector3(0, 2, 0));
        DragossAI high = Dragon(new Vector3(5, 9, 0));
        Play.Frames(1);
        Assert.False(low.dragoss.anim.GetBool("flying"));
        Assert.True(low.dragoss.rbody.useGravity);
        Assert.True(high.dragoss.anim.GetBool("flying"));
        Assert.False(high.dragoss.rbody.useGravity);
    }

    [Fact]
    public void DragonBallExplodesPushesBreaksThrowsSparksAndGoes()
    {
        Play.Fresh();
        DragossBall ball = Ball(new Vector3(0, 3, 0)).GetComponent<DragossBall>();
        // A lifetime of 0.1 makes the ball go off within the first frames. The wall sits one unit
        // from it on z; its regen is 0, so damage adds up without healing.
        ball.lifetime = 0.1f;
        Destroyable dummy = Play.Dummy(new Vector3(2.5f, 1, 0));
        GameObject wall = Stage.Part("Wall", new Vector3(0, 3, 1), Vector3.one);
        Stage.Box(wall, false);
        Destroyable against = wall.AddComponent<Destroyable>();
        against.regen = 0;
        against.endurance = 100;
        Play.Frames(1);
        Assert.True(ball.hitSound.hit.isPlaying);
        Assert.Equal(10, against.CheckDamage());
        Play.Frames(5);
        // One ball is left out of the count, so the range of 3 to 5 counts only the extra balls
        // thrown.
        Assert.InRange(Play.All<DragossBall>().Length - 1, 3, 5);
        Assert.True(ball.hitSound.death.isPlaying);
        Play.Frames(14);
        Assert.True(ball.transform.localScale.x >= 7.9f);
        Assert.Equal(75, ball.lite.range, 3);
        // Over these frames the explosion grows the ball to at least 7.9 and the light range to
        // 75. It deals 25 to the dummy 2.5 away, and the wall's damage rises from 10 to 35.
        Assert.Equal(25, dummy.CheckDamage());
        Assert.Equal(35, against.CheckDamage());
        Assert.True(dummy.GetComponent<Rigidbody>().velocity.x > 0);
        // After 420 frames in all, no DragossBall of any kind is left.
        Play.Frames(400);
        Assert.Empty(Play.All<DragossBall>());
    }

    [Fact]
    public void ADragonBallThatStrikesABodyPushesAndBreaksIt()
    {
        Play.Fresh();
        DragossBall ball = Ball(new Vector3(0, 5, 0)).GetComponent<DragossBall>();
        // Gravity is off on both objects, so only the ball's speed of 10 along z brings them
        // together.
        ball.rbody.useGravity = false;
        ball.rbody.velocity = new Vector3(0, 0, 10);
        Destroyable dummy = Play.Dummy(new Vector3(1, 5, 3));
        dummy.GetComponent<Rigidbody>().useGravity = false;
        Play.Frames(10);
        Assert.Equal(10, dummy.CheckDamage());
        // The struck dummy must end with damage 10 and a velocity near (5,5,5).
        Play.Near(new Vector3(5, 5, 5), dummy.GetComponent<Rigidbody>().velocity);
    }
}
