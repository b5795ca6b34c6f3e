/*
 * Covers the menu-side components. These are PAGameManager pausing through Time.timeScale and the
 * cursor, StoryStopMotionManager stepping image lists and loading Stage1, and StoryWaterManager
 * moving images. They also include TempDataSaver's static times, lives, play count and sound flags
 * with their labels, and the music, ambient and effect players that read those flags. Every test
 * starts from Play.Fresh, directly or through Play.Player, so topTime is -1, plays and curTime are
 * 0, lives are 3 and every flag is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void EscapePausesEverythingAndGoesOn()
    {
        Man man = Play.Player();
        PremanAI ai = Stage.Enemy(new Vector3(0, 1, 3));
        PAGameManager menu = new GameObject("GameManager").AddComponent<PAGameManager>();
        // With mouseLocker set, the cursor is locked after the first frame and again after
        // resuming.
        menu.mouseLocker = true;
        menu.pausecanvas = new GameObject("PauseCanvas");
        Play.Frames(1);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(menu.pausecanvas.activeSelf);

        // After Escape, timeScale 0 freezes both the player and the enemy, even with W held for 20
        // frames.
        Play.Frames(5, KeyCode.Escape);
        Assert.Equal(0, Time.timeScale);
        Assert.True(menu.pausecanvas.activeSelf);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        Vector3 player = man.transform.position, enemy = ai.transform.position;
        Play.Frames(20, KeyCode.W);
        Assert.Equal(player, man.transform.position);
        Assert.Equal(enemy, ai.transform.position);
        Assert.False(man.anim.GetBool("walk"));

        Play.Frames(1, KeyCode.Escape);
        Assert.Equal(1, Time.timeScale);
        Assert.False(menu.pausecanvas.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Play.Frames(20, KeyCode.W);
        Assert.True(man.transform.position.z > player.z);
        Assert.NotEqual(enemy, ai.transform.position);

        // ExitApplication is observed through Application.quitRequested.
        menu.ExitApplication();
        Assert.True(Application.quitRequested);
    }

    /// <summary>
    /// Builds count separate GameObjects named Image0 upward, each with one Image. These fill the
    /// story and water managers' lists.
    /// </summary>
    static List<Image> Images(int count)
    {
        var images = new List<Image>();
        for (int i = 0; i < count; i++)
        {
            images.Add(new GameObject("Image" + i).AddComponent<Image>());
        }
        return images;
    }

    [Fact]
    public void StoryStepsThroughItsPicturesThenLoadsTheStageAndItsWaterBobs()
    {
        Play.Fresh();
        StoryStopMotionManager story = new GameObject("Story").AddComponent<StoryStopMotionManager>();
        story.character = Images(3);
        story.elses = Images(3);
        StoryWaterManager water = new GameObject("Water").AddComponent<StoryWaterManager>();
        water.water = Images(2);
        Play.Frames(1);
        // After the first frame, only the first picture of each list is enabled. Each NextStory
        // moves the single enabled index one step.
        Assert.Equal(new[] { true, false, false }, story.character.ConvertAll(i => i.enabled));
        Assert.Equal(new[] { true, false, false }, story.elses.ConvertAll(i => i.enabled));
        story.NextStory();
        Assert.Equal(new[] { false, true, false }, story.character.ConvertAll(i => i.enabled));
        Assert.Equal(new[] { false, true, false }, story.elses.ConvertAll(i => i.enabled));
        story.NextStory();
        Assert.True(story.character[2].enabled && story.elses[2].enabled);

        // The two water images move opposite ways by 2 × 0.02 per frame. After 1 + 370 = 371
        // frames the first is at −14.84 and the second at +14.84. Ten frames later the first is at
        // −2 × 0.02 × 361, meaning it has come back ten steps.
        Play.Frames(370);
        Assert.Equal(-2 * 0.02f * 371, water.water[0].transform.position.y, 2);
        Assert.Equal(2 * 0.02f * 371, water.water[1].transform.position.y, 2);
        Play.Frames(10);
        Assert.Equal(-2 * 0.02f * 361, water.water[0].transform.position.y, 2);
        // Showing the last picture loads nothing by itself. One more NextStory past the end loads
        // Stage1 on the next frame.
        Assert.Null(SceneManager.loadedScene);
        story.NextStory();
        Play.Frames(1);
        Assert.Equal("Stage1", SceneManager.loadedScene);
    }

    [Fact]
    public void SessionDataRecordsTimesLivesPlaysAndSoundSettings()
    {
        Play.Fresh();
        TempDataSaver.curTime = 125;
        TempDataSaver.topTime = 200;
        TempDataSaver saver = new GameObject("Data").AddComponent<TempDataSaver>();
        // All start-up flags are on, so the first frame records the previous time, resets and
        // starts the timer, sets lives to lifeSetter and counts a play.
        saver.finishTimer = saver.resetTimer = saver.startTimer = saver.setLife = saver.addPlayed = true;
        saver.lifeSetter = 4;
        saver.displayTimer = Stage.Label("Timer");
        saver.displayTopTimer = Stage.Label("Best");
        saver.displayTotalPlayed = Stage.Label("Played");
        saver.displayMusic = Stage.Label("Music");
        saver.displaySound = Stage.Label("Sound");
        saver.displayAmbient = Stage.Label("Ambient");
        UIManager ui = new GameObject("UI").AddComponent<UIManager>();
        ui.lifetxt = Stage.Label("Lives");
        ui.timetxt = Stage.Label("Time");
        Play.Frames(1);
        // curTime 125 beats the stored 200 and becomes the best time, shown as 02:05 because 125 s
        // is 2 min 5 s. The reset timer shows 00:00, and the play count goes from 0 to 1.
        Assert.Equal(125, TempDataSaver.topTime);
        Assert.Equal("02:05", saver.displayTopTimer.text);
        Assert.Equal("00:00", saver.displayTimer.text);
        Assert.Equal("1", saver.displayTotalPlayed.text);
        Assert.Equal("4", ui.lifetxt.text);
        Assert.Equal("ON", saver.displayMusic.text);
        Play.Frames(51);
        Assert.Equal("00:02", ui.timetxt.text);

        // Each OnOff call flips its static flag and rewrites its label. A second SoundOnOff turns
        // effects back on.
        saver.MusicOnOff();
        saver.SoundOnOff();
        saver.AmbientOnOff();
        Assert.False(TempDataSaver.music || TempDataSaver.sfx || TempDataSaver.ambient);
        Assert.Equal("OFF", saver.displayMusic.text);
        Assert.Equal("OFF", saver.displaySound.text);
        Assert.Equal("OFF", saver.displayAmbient.text);
        saver.SoundOnOff();
        Assert.Equal("ON", saver.displaySound.text);
        // ResetTopTime returns the best time to -1, the same no-record value Play.Fresh uses.
        saver.ResetTopTime();
        saver.ResetTotalPlayed();
        Assert.Equal(-1, TempDataSaver.topTime);
        Assert.Equal(0, TempDataSaver.totalPlayed);
    }

    [Fact]
    public void BestTimeKeepsTheLowestAndMinutesPastNinetyNineGetMoreDigits()
    {
        Play.Fresh();
        TempDataSaver saver = new GameObject("Data").AddComponent<TempDataSaver>();
        // AddTopTime keeps the lowest value offered: 300, then 90, then 120 leaves 90.
        saver.AddTopTime(300);
        saver.AddTopTime(90);
        saver.AddTopTime(120);
        Assert.Equal(90, TempDataSaver.topTime);
        // 6005 seconds is 100 minutes and 5 seconds. The minutes field widens to three digits
        // rather than wrapping.
        TempDataSaver.curTime = 6005;
        UIManager ui = new GameObject("UI").AddComponent<UIManager>();
        ui.timetxt = Stage.Label("Time");
        Play.Frames(1);
        Assert.Equal("100:05", ui.timetxt.text);
    }

    [Fact]
    public void MusicAndAmbientFollowTheirFlagsAndSoundsPlayInTurn()
    {
        Play.Fresh();
        MusicPlayer music = new GameObject("Music").AddComponent<MusicPlayer>();
        music.music = music.gameObject.AddComponent<AudioSource>();
        AmbientPlayer ambient = new GameObject("Ambient").AddComponent<AmbientPlayer>();
        ambient.ambient = ambient.gameObject.AddComponent<AudioSource>();
        // Both players start while all flags are on, and each later frame follows the flags as
        // they stand.
        Play.Frames(1);
        Assert.True(music.music.isPlaying && ambient.ambient.isPlaying);
        TempDataSaver.music = false;
        Play.Frames(1);
        Assert.False(music.music.isPlaying);
        Assert.True(ambient.ambient.isPlaying);
        TempDataSaver.ambient = false;
        TempDataSaver.music = true;
        Play.Frames(1);
        Assert.True(music.music.isPlaying);
        Assert.False(ambient.ambient.isPlaying);

        HitSoundManager hits = Stage.HitSounds(new GameObject("Crate"));
        // PlayDeath re-enables a disabled source before playing it.
        hits.death.enabled = false;
        hits.PlayDeath();
        Assert.True(hits.death.enabled && hits.death.isPlaying);
        ManSoundManager steps = new GameObject("Steps").AddComponent<ManSoundManager>();
        steps.footsteps.Add(steps.gameObject.AddComponent<AudioSource>());
        Play.Frames(1);
        // Nineteen PlayFootsteps calls stay silent, and the twentieth starts the only footstep
        // source.
        for (int i = 0; i < 19; i++)
        {
            steps.PlayFootsteps();
        }
        Assert.False(steps.footsteps[0].isPlaying);
        steps.PlayFootsteps();
        Assert.True(steps.footsteps[0].isPlaying);
    }

    [Fact]
    public void SoundsStaySilentWithEffectsOff()
    {
        Man man = Play.Player();
        Play.Frames(1);
        // sfx is cleared after the first frame and the land source is stopped. Any source found
        // playing afterwards would have been started by the jump, walk, attack and dash input or
        // by the direct Play calls below.
        TempDataSaver.sfx = false;
        man.soundcaller.land.Stop();
        Play.Frames(1, KeyCode.Space);
        Play.Frames(100, KeyCode.W, KeyCode.LeftControl, KeyCode.LeftShift);
        HitSoundManager hits = man.GetComponent<HitSoundManager>();
        hits.PlayHit();
        hits.PlayDeath();
        hits.PlayDeathAlternative();
        ManSoundManager sounds = man.soundcaller;
        // Lists every player and hit source that the input or the Play calls above could start.
        foreach (AudioSource source in new[] { sounds.jump, sounds.land, sounds.dash, sounds.attack, sounds.footsteps[0], hits.hit, hits.death, hits.deathAlternative })
        {
            Assert.False(source.isPlaying);
        }
    }
}
