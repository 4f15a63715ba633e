/*
 * Plays the game through a command-driven Host and checks each result against the state text that
 * Host returns, or against singletons such as GridPathFinder, VariableHolder, AudioManager and
 * GameManager. The constructor calls Host.Start before each test, Run feeds commands in order, and
 * Output captures anything written to the console while an action runs. Because the tests share
 * those singletons and swap the process-wide Console.Out, parallel test runs are turned off for
 * the whole assembly.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game from the start, through example/'s scenes and commands.</summary>
public class GameTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so Host.Start runs once before every test.
    /// </summary>
    public GameTests() => Host.Start();

    /// <summary>
    /// Returns only the state reported after the last command; with no commands it returns null.
    /// </summary>
    static string Run(params string[] commands)
    {
        string state = null;
        foreach (string command in commands) state = Host.Do(command);
        return state;
    }

    /// <summary>
    /// The finally block restores the previous writer even when the action throws, so a failed
    /// assertion cannot leave later tests writing into a dropped buffer.
    /// </summary>
    static string Output(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void PlayLoadsLevelOneAnnouncedWithItsSeedsAndMusic()
    {
        Assert.Contains("playing GGJ_menu", Host.State());
        string state = Run("play");
        Assert.Contains("scene 1", state);
        Assert.Contains(@"ammo Basic\n1 Bouncy\n1 Mighty\n0", state);
        Assert.EndsWith("playing GGJ_music_2", state);
        // Waits add up: after 1 second the level card is fully shown at 1.00, and 2 more seconds
        // later it has faded to 0.00.
        Assert.Contains(@"announcement ""Level\n01"" 1.00", Run("wait 1"));
        Assert.Contains(@"announcement ""Level\n01"" 0.00", Run("wait 2"));
    }

    [Fact]
    public void SeedTypeButtonsSetEnergyAndStoreTheSelectionEvenInFlight()
    {
        // The handler adds to a local counter, so the final check counts only raises that happen
        // during this test.
        int changes = 0;
        Host.SeedTypeChanged.OnEventRaised += () => changes++;
        Run("play", "mighty");
        // Each seed type sets its own energy: mighty gives 350 here and basic gives 250 below.
        Assert.Equal(350, GridPathFinder.instance.CurrentSeedEnergy);
        // Raising the flight event by hand puts the game in the in-flight state without firing, so
        // the next button press happens mid-flight.
        Host.SeedFlightStatusChanged.RaiseEvent(true);
        Run("basic");
        Assert.Equal(250, GridPathFinder.instance.CurrentSeedEnergy);
        Assert.Equal(SeedType.Basic, VariableHolder.instance.SelectedSeedType);
        Assert.Equal("Basic", VariableHolder.instance.CurrentlySelectedSeedType.name);
        // Two presses, mighty and then basic, leave the change event raised once in total.
        Assert.Equal(1, changes);
    }

    [Fact]
    public void FiringSpendsOneSeedOfTheSelectedTypeUntilAllAreGone()
    {
        int outOfAmmo = 0;
        Host.OutOfAmmo.OnEventRaised += () => outOfAmmo++;
        Run("play");
        // Turning the ammo display off and on again checks that it still refreshes on the next
        // shot.
        Host.Ammo.gameObject.SetActive(false);
        Host.Ammo.gameObject.SetActive(true);
        // Firing the selected basic seed takes its count from 1 to 0 while bouncy stays at 1, so
        // some ammo remains and the out-of-ammo event has not fired yet.
        Assert.Contains(@"ammo Basic\n0 Bouncy\n1", Run("fire 0 5"));
        Assert.True(VariableHolder.instance.HasAmmo);
        Assert.Equal(0, outOfAmmo);
        Assert.Contains(@"ammo Basic\n0 Bouncy\n0", Run("bouncy", "fire 0 5"));
        Assert.False(VariableHolder.instance.HasAmmo);
        Assert.Equal(1, outOfAmmo);
    }

    [Fact]
    public void CameraZoomsOnTheSeedAndEasesBackOnWallHit()
    {
        Run("play", "fire -10 0");
        var camera = UnityEngine.Object.FindObjectOfType<Camera>();
        // Right after firing, the camera is still near its wide size of 10 and is moving toward
        // the seed at x -10.
        Assert.InRange(camera.orthographicSize, 9.8f, 10f);
        Assert.InRange(camera.transform.position.x, -10f, -7f);
        Run("wait 2");
        // Two seconds later the view has eased to size 5 (checked to three decimals) and back to
        // the origin at z -10.
        Assert.Equal(5f, camera.orthographicSize, 3);
        Assert.Equal("(0.00, 0.00, -10.00)", camera.transform.position.ToString());
    }

    [Fact]
    public void ButtonGrowsOnHoverAndReturnsOnLeave()
    {
        Assert.Contains("button 1.09", Run("hover"));
        Assert.Contains("button 1.20", Run("wait 0.25"));
        Assert.Contains("button 1.00", Run("leave", "wait 0.25"));
    }

    [Fact]
    public void AudioManagerFindsClipsByNameAndPlaysAndStopsThem()
    {
        var audio = AudioManager.instance;
        Assert.True(audio.CheckIfExists("GGJ_music_2"));
        Assert.Equal(1f, audio.Length("GGJ_music_2"));
        Assert.Equal("GGJ_menu", audio.GetSource("GGJ_menu").clip.name);
        audio.PlayOneShot("GGJ_music_2");
        // A one-shot play does not count as playing for IsPlaying, whereas Play does.
        Assert.False(audio.IsPlaying("GGJ_music_2"));
        audio.Play("GGJ_music_2");
        Assert.True(audio.IsPlaying("GGJ_music_2"));
        audio.StopPlaying("GGJ_music_2");
        Assert.False(audio.IsPlaying("GGJ_music_2"));
        audio.StopAll();
        Assert.False(audio.IsPlaying("GGJ_menu"));
    }

    [Fact]
    public void AudioManagerWarnsOfAnUnknownNameAndGivesNothing()
    {
        var audio = AudioManager.instance;
        string output = Output(() =>
        {
            Assert.Null(audio.GetSource("Missing"));
            Assert.False(audio.IsPlaying("Missing"));
            // Every getter returns an empty result for the unknown name: null source, false, and 0
            // for both time and length.
            Assert.Equal(0, audio.GetTime("Missing"));
            Assert.Equal(0, audio.Length("Missing"));
            audio.Play("Missing");
        });
        Assert.Contains("Warning: Sound: Missing not found!", output);
        // One warning names the enclosing test method as the caller.
        Assert.Contains("Warning: Func name: <AudioManagerWarnsOfAnUnknownNameAndGivesNothing>", output);
        Assert.Contains("Warning: Sound: Missing source not found!", output);
        // CheckIfExists is a silent lookup: a miss returns false and writes nothing.
        Assert.Empty(Output(() => Assert.False(audio.CheckIfExists("Missing"))));
    }

    [Fact]
    public void AudioManagerDuplicateOnMenuReloadDestroysItself()
    {
        var audio = AudioManager.instance;
        // Reloading the menu scene would add a second manager; after one frame the original is
        // still the only one found and still has its 2 songs.
        SceneManager.LoadScene(0);
        Engine.Frame();
        Assert.Same(audio, AudioManager.instance);
        Assert.Same(audio, UnityEngine.Object.FindObjectOfType<AudioManager>());
        Assert.Equal(2, audio.songs.Length);
    }

    [Fact]
    public void AudioManagerSetsPositionVolumePitchAndMixer()
    {
        var audio = AudioManager.instance;
        audio.SetTime("GGJ_menu", 0.5f);
        audio.SetTimeSamples("GGJ_menu", 4000);
        audio.Volume("GGJ_menu", 0.25f);
        audio.SetPitch("GGJ_menu", 2f);
        Assert.Equal(0.5f, audio.GetTime("GGJ_menu"));
        Assert.Equal(4000, audio.GetTimeSamples("GGJ_menu"));
        Assert.Equal(0.25f, audio.GetVolume("GGJ_menu"));
        Assert.Equal(2f, audio.GetSource("GGJ_menu").pitch);
        audio.MuteAll();
        Assert.Equal(0f, audio.GetVolume("GGJ_menu"));
        audio.StopAllSecondaryTracks();
        // After secondary tracks stop, one song is still reported as playing.
        Assert.Contains("total amount of songs playing = 1", Output(audio.PrintAllPlaying));
        audio.SetMixerParameter("MasterVolume", -20f);
        Assert.Equal(-20f, audio.GetMixerParameter("MasterVolume"));
        // A mixer parameter that was never set reads back as 0.
        Assert.Equal(0f, audio.GetMixerParameter("Unset"));
    }

    [Fact]
    public void LandingSpreadsRootsWithinTheSeedsEnergyAndAroundTheWalls()
    {
        // From the top-left node, 25 steps reach 302 nodes left of the walls and none behind them;
        // 35 steps from the same node add only the 76 new ones, one of them in the gap below the walls.
        Run("play", "fire -19.5 9.5");
        Assert.Equal(302, GridPathFinder.instance.TilesSpread);
        Run("mighty", "fire -19.5 9.5");
        Assert.Equal(378, GridPathFinder.instance.TilesSpread);
    }

    [Fact]
    public void ScoreShowsSpreadOverMaxAndFillsTheBarEvenForALandingOnAWall()
    {
        Assert.Contains(@"score ""0/\n768"" 0.00", Run("play", "fire 0 5"));
        Run("fire -10 0", "wait 1");
        // Worked example: 442 of 768 tiles is about 0.5755, which rounds to the 0.58 bar fill
        // shown.
        Assert.Contains(@"score ""442/\n768"" 0.58", Host.State());
    }

    [Fact]
    public void CoveragePastTheRequiredPercentLoadsTheNextLevelWithItsData()
    {
        Assert.Contains("scene 1", Run("play", "fire -10 0"));
        // The hits at -10 0 and then 10 0 cover enough to pass the required percent, so level 2
        // loads with its own seeds of 1/1/1 and the score reset to 0.
        string state = Run("bouncy", "fire 10 0");
        Assert.Contains(@"scene 2 | announcement ""Level\n02""", state);
        Assert.Contains(@"ammo Basic\n1 Bouncy\n1 Mighty\n1 | score ""0""", state);
    }

    [Fact]
    public void LastSeedShortOfTheRequiredPercentReloadsTheLevelWithFullSeeds()
    {
        // The second hit lands where the first one did, so coverage stays short while the seeds
        // run out.
        Assert.Contains(@"announcement ""Out of ammo!""", Run("play", "fire -10 0", "bouncy", "fire -10 0"));
        // After 2.8 seconds the level reloads with full seeds and zero spread tiles.
        string state = Run("wait 2.8");
        Assert.Contains(@"scene 1 | announcement ""Level\n01""", state);
        Assert.Contains(@"ammo Basic\n1 Bouncy\n1 Mighty\n0 | score ""0""", state);
        Assert.Equal(0, GridPathFinder.instance.TilesSpread);
    }

    [Fact]
    public void WinningTheLastLevelReturnsToTheMenuAndPlayStartsLevelOneAgain()
    {
        var manager = GameManager.instance;
        // Six hits on alternating sides clear levels 1 to 3, and the game returns to scene 0 with
        // no exception logged.
        string output = Output(() => Run("play", "fire -10 0", "bouncy", "fire 10 0",
            "mighty", "fire -10 0", "basic", "fire 10 0", "mighty", "fire -10 0", "basic", "fire 10 0"));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains(@"scene 0 | announcement ""Level\n00""", Host.State());
        // The same GameManager survives the trip back to the menu, so Play restarts level 1 with
        // its starting seeds.
        Assert.Same(manager, GameManager.instance);
        string state = Run("play");
        Assert.Contains(@"scene 1 | announcement ""Level\n01""", state);
        Assert.Contains(@"ammo Basic\n1 Bouncy\n1 Mighty\n0", state);
    }

    [Fact]
    public void SeedFlyingThroughTheWallsLogsTheTilemapAndItsContacts()
    {
        Run("play");
        string through = Output(() => Run("fire 0 5"));
        Assert.Contains("tilemap detected = Walls", through);
        Assert.Contains("tilemap colliding with RIGHT\n", through);
        Assert.Contains("tilemap colliding with LEFT", through);
        Assert.Contains("tilemap colliding with RIGHTasdasd", through);
        // A shot to -10 0 does not touch the walls, so no collision lines are logged.
        Assert.DoesNotContain("colliding", Output(() => Run("fire -10 0")));
    }
}
