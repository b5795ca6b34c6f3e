/*
 * Exercises player movement through held keys and mouse input. It covers walking and turning,
 * jumping with ground checks, dashing with motion blur and cooldown, raising the shield, the
 * screen effects, and turning while time is stopped. Each test reads the rigidbody velocity,
 * animator parameters, sound sources and the PlayerMovement blur components after a counted number
 * of frames.
 */
using UnityEngine;
using Xunit;

public class MovementTests
{
    [Fact]
    public void WalkTurnAndStandFollowTheKeysAndTheMouse()
    {
        Man man = Play.Player();
        Play.Frames(30, KeyCode.W);
        Vector3 walking = man.rbody.velocity;
        // After 30 frames of W, forward speed is checked against a band rather than an exact
        // value: above 2 and below speed + 1.5.
        Assert.True(walking.z > 2 && walking.z < man.speed + 1.5f, $"speed {walking.z}");
        Assert.True(man.anim.GetBool("walk"));

        // mouseMove is set for one frame only. With W released, the walk flag also drops on that
        // frame.
        Input.mouseMove = 2;
        Play.Frames(1);
        Input.mouseMove = 0;
        Assert.Equal(2 * man.rotationSpeed, man.transform.eulerAngles.y, 2);
        Assert.False(man.anim.GetBool("walk"));
        Play.Frames(1);
        // Without input, each frame scales velocity by 0.95 and then subtracts sliding friction f
        // = 0.6 × 9.81 × frameTime. Two frames, counting the turning one, give (v × 0.95 − f) ×
        // 0.95 − f.
        float friction = 0.6f * 9.81f * Engine.frameTime;
        Assert.Equal((walking.z * 0.95f - friction) * 0.95f - friction, man.rbody.velocity.z, 3);
    }

    [Fact]
    public void JumpWaitsForTheGroundThenLandsAndRecovers()
    {
        Man man = Play.Player();
        // A ground-layer wall right in front of the player sets the climb flag.
        Stage.Box(Stage.Part("Wall", new Vector3(0, 1, 1.2f), Vector3.one), false).gameObject.layer = Stage.groundLayer;
        Play.Frames(1);
        Assert.True(man.anim.GetBool("climb"));
        man.soundcaller.land.Stop();

        Play.Frames(1, KeyCode.Space);
        // The jump sets vertical velocity to jumpForce plus 0.1.
        Assert.Equal(man.jumpForce + 0.1f, man.rbody.velocity.y, 3);
        Assert.True(man.soundcaller.jump.isPlaying);
        man.soundcaller.jump.Stop();
        // Holding Space for 30 more frames in the air does not jump again.
        Play.Frames(30, KeyCode.Space);
        Assert.False(man.soundcaller.jump.isPlaying);

        int frames = 0;
        // Waits up to 100 frames for the landing sound. The player then stands at height 1 again.
        while (!man.soundcaller.land.isPlaying && frames++ < 100)
        {
            Play.Frames(1);
        }
        Assert.Equal(1, man.transform.position.y, 2);
        // Space held across six frames after landing jumps only on the sixth, so a short recovery
        // after touching down blocks jumping.
        Play.Frames(5, KeyCode.Space);
        Assert.False(man.soundcaller.jump.isPlaying);
        Play.Frames(1, KeyCode.Space);
        Assert.True(man.soundcaller.jump.isPlaying);

        // A ground check that still touches the ground just after the jump is no landing.
        man.groundCheck.localPosition = new Vector3(0, -0.45f, 0);
        Play.Frames(100);
        Play.Frames(1, KeyCode.Space);
        man.soundcaller.jump.Stop();
        Play.Frames(10, KeyCode.Space);
        Assert.False(man.soundcaller.jump.isPlaying);
    }

    [Fact]
    public void DashPushesAndBreaksWhatItHitsAndBlursTheView()
    {
        Man man = Play.Player();
        PlayerMovement movement = man.GetComponent<PlayerMovement>();
        Destroyable dummy = Play.Dummy(new Vector3(0, 1, 3));
        Play.Frames(1);
        Play.Frames(1, KeyCode.LeftShift);
        // A ground dash sets forward velocity to dashForce + 5 and turns the motion blur on.
        Assert.Equal(man.dashForce + 5, man.rbody.velocity.z, 3);
        Assert.True(movement.mblur.enabled);

        Play.Frames(15);
        // The dash damages the dummy by dashPower plus the carried shield's force, and pushes it
        // faster than dashPower.
        Assert.Equal(man.dashPower + man.equip.shield.GetComponent<Shield>().force, dummy.CheckDamage());
        Assert.True(dummy.GetComponent<Rigidbody>().velocity.z > man.dashPower);
        Assert.True(movement.mblur.blurAmount > 0.5f);

        // Seventy frames after the dash, the blur is off and reset. A dash pressed then is
        // refused, while one pressed ten frames later works, so the cooldown ends between those
        // two presses.
        Play.Frames(55);
        Assert.False(movement.mblur.enabled);
        Assert.Equal(0, movement.mblur.blurAmount);
        Play.Frames(1, KeyCode.LeftShift);
        Assert.False(man.anim.GetBool("dash"));
        Play.Frames(10);
        Play.Frames(1, KeyCode.LeftShift);
        Assert.True(man.anim.GetBool("dash"));
    }

    [Fact]
    public void ShieldHalvesSpeedAndCountsItsResistanceWhileHeld()
    {
        Man man = Play.Player();
        Play.Frames(2, KeyCode.LeftAlt);
        Assert.True(man.anim.GetBool("shield"));
        // A raised shield halves animation speed and gives resistance 5. Walking with it stays
        // below half speed plus a 0.8 margin.
        Assert.Equal(0.5f, man.anim.speed);
        Assert.Equal(5, man.GetResistance());
        Play.Frames(40, KeyCode.LeftAlt, KeyCode.W);
        Assert.True(man.rbody.velocity.z < man.speed / 2 + 0.8f);

        // Two frames without LeftAlt lower the shield and restore speed and resistance.
        Play.Frames(2);
        Assert.False(man.anim.GetBool("shield"));
        Assert.Equal(1, man.anim.speed);
        Assert.Equal(0, man.GetResistance());
    }

    [Fact]
    public void ShieldIsRefusedWhileDashingOrAttackingAndAnAirDashLifts()
    {
        Man man = Play.Player();
        // With gravity off and the player placed at height 5, the dash starts in the air.
        man.rbody.useGravity = false;
        man.transform.position = new Vector3(0, 5, 0);
        Play.Frames(1, KeyCode.LeftShift);
        // An air dash gives 2.1 upward and exactly dashForce forward, without the extra 5 seen on
        // the ground.
        Play.Near(new Vector3(0, 2.1f, man.dashForce), man.rbody.velocity);
        Play.Frames(1, KeyCode.LeftAlt);
        Assert.False(man.anim.GetBool("shield"));

        // After 80 frames the dash is over. An attack then refuses the shield on the following
        // frame, and 25 frames later the shield is allowed again.
        Play.Frames(80);
        Play.Frames(1, KeyCode.LeftControl);
        Play.Frames(1, KeyCode.LeftAlt);
        Assert.False(man.anim.GetBool("shield"));
        Play.Frames(25);
        Play.Frames(1, KeyCode.LeftAlt);
        Assert.True(man.anim.GetBool("shield"));
    }

    [Fact]
    public void ScreenBlursBelowTheGroundAndShowsDamage()
    {
        Man man = Play.Player();
        PlayerMovement movement = man.GetComponent<PlayerMovement>();
        Play.Frames(1);
        Assert.False(movement.blur.enabled);
        // Below ground height the blur turns on. It turns off again once the player is back at
        // height 1.
        man.transform.position = new Vector3(30, -1, 0);
        Play.Frames(1);
        Assert.True(movement.blur.enabled);
        man.transform.position = new Vector3(0, 1, 0);
        Play.Frames(1);
        Assert.False(movement.blur.enabled);

        movement.destroyable.Break(4);
        Play.Frames(1);
        // Overlay intensity is the damage left after one frame of regen, divided by endurance. For
        // example, endurance 10 and regen 0.5 give (4 − 0.5) / 10 = 0.35.
        Assert.Equal((4 - movement.destroyable.regen) / movement.destroyable.endurance, movement.screeno.intensity, 4);
    }

    [Fact]
    public void TurningWaitsWhileTimeIsStopped()
    {
        Man man = Play.Player();
        Time.timeScale = 0;
        // TurnBody has no effect while timeScale is 0. At scale 1, an input of 3 turns the body 15
        // degrees.
        man.TurnBody(3);
        Assert.Equal(0, man.transform.eulerAngles.y, 3);
        Time.timeScale = 1;
        man.TurnBody(3);
        Assert.Equal(15, man.transform.eulerAngles.y, 3);
    }
}
