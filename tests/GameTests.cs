// One test a job, then the rules the jobs rest on, each driven as the example drives the game: its scenes
// and input lines, checking what the scripts computed. The engine stand-in is static, so tests run one at a time.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test begins with Game.Start, directly or through Level, so each one builds its scenes from
/// a new game.
/// </summary>
public class GameTests
{
    static string Scene => SceneManager.GetActiveScene().name;
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    /// <summary>
    /// This rests on the first Text found being the prompt being checked.
    /// </summary>
    static string Prompt => All<Text>()[0].text;

    /// <summary>
    /// Lines run in the given order, and the bool that Game.Run returns is dropped, so a line that
    /// Run refuses passes unnoticed here.
    /// </summary>
    static void Play(params string[] lines)
    {
        foreach (string line in lines) Game.Run(line);
    }

    /// <summary>Dashes Joy-Con jc's bear off the edge ahead of it and waits for the fall to end.</summary>
    static void Fall(string jc) => Play($"1 {jc}.stick=-1,0 {jc}.DPAD_RIGHT", $"15 {jc}.stick=-1,0", "100");

    /// <summary>Joins each controller with colour i for player i, readies all, starts and opens the level.</summary>
    static Vehicle[] Level(string level = "Mountaintop", params string[] controllers)
    {
        Game.Start(controllers);
        int joycon = 0;
        // Each controller gets a pair of inputs: its submit, then the input that changes its
        // colour. The counter advances only for Joy-Cons, so pads take no jc index. For example,
        // ("right", "pad") gives jc0.DPAD_RIGHT with jc0.stick=0,1, and A2 with Horizontal2=1.
        // With no controllers given, two right Joy-Cons are used.
        var keys = (controllers.Length > 0 ? controllers : new[] { "right", "right" }).Select((c, i) =>
            c == "pad" ? new[] { $"A{i + 1}", $"Horizontal{i + 1}=1" }
            : c == "left" ? new[] { $"jc{joycon}.DPAD_LEFT", $"jc{joycon++}.stick=0,-1" } : new[] { $"jc{joycon}.DPAD_RIGHT", $"jc{joycon++}.stick=0,1" }).ToArray();
        string submits = string.Join(" ", keys.Select(k => k[0]));
        Play("click LoadCharacterSelect", "1 " + submits);
        // Skip(i) holds the colour inputs of slot i and every later slot, so slot i's input is
        // held i+1 times in all, each time followed by 16 idle frames.
        for (int i = 0; i < keys.Length; i++) Play("1 " + string.Join(" ", keys.Skip(i).Select(k => k[1])), "16");
        // The second round of submits readies every slot, 31 frames pass, then the first
        // controller submits again before the level is clicked.
        Play("1 " + submits, "31", "1 " + keys[0][0], "click Load" + level, "2");
        // The tests index this array as player order: element 0 is player 0.
        return All<Vehicle>();
    }

    [Fact]
    public void MenusLoadTheirScenesAndExitQuits()
    {
        foreach (string level in new[] { "Mountaintop", "Volcano", "IceLake" })
        {
            Game.Start();
            Play("click LoadLevelSelect", "click Load" + level);
            Assert.Equal(level, Scene);
        }
        Game.Start();
        Assert.Equal("MainMenu", Scene);
        foreach (string scene in new[] { "CharacterSelect", "LevelSelect", "Options", "MainMenu" })
        {
            Play("click Load" + scene);
            Assert.Equal(scene, Scene);
        }
        // A click naming Update must be refused, so Run returns false.
        Assert.False(Game.Run("click Update"));
        Play("click ExitApplication");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void EachControllerJoinsOnceBySubmit()
    {
        Game.Start("left", "right", "pad");
        // jc0 is a left Joy-Con, whose submit in Level is DPAD_LEFT, so its DPAD_RIGHT in the
        // first line joins nobody. A3 joins the pad first, then jc0 and jc1 join, and the repeated
        // presses in the last line add no slots.
        Play("click LoadCharacterSelect", "1 jc0.DPAD_RIGHT A3", "1 jc0.DPAD_LEFT jc1.DPAD_RIGHT", "1", "1 jc0.DPAD_LEFT jc1.DPAD_RIGHT A3");
        CharacterSelect[] slots = All<CharacterSelect>();
        // The pad's jc_ind is its input number, 3, and it reports controllerType 1, where the
        // Joy-Cons report 0.
        Assert.Equal(new[] { (1, 3, 0), (0, 0, 1), (0, 1, 2) }, slots.Select(s => (s.controllerType, s.jc_ind, s.playerIndex)));
        Assert.Equal(new[] { "Portrait1", "Portrait2", "Portrait3" }, slots.Select(s => s.transform.parent.gameObject.name));
    }

    [Fact]
    public void ColourWrapsAndReadyNeedsAFreeColourAndLeavingShiftsLaterSlots()
    {
        Game.Start();
        Play("click LoadCharacterSelect", "1 jc0.DPAD_RIGHT jc1.DPAD_RIGHT", "1 jc0.DPAD_RIGHT");
        CSManager manager = All<CSManager>()[0];
        CharacterSelect[] slots = All<CharacterSelect>();
        Assert.False(manager.settings[0].set);
        Play("10 jc0.stick=0,-1 jc1.stick=0,1");
        Assert.Equal((3, 0), (slots[0].currentSetting.color, slots[1].currentSetting.color));
        Play("16", "1 jc0.stick=0,1", "1 jc0.DPAD_RIGHT", "1 jc1.DPAD_RIGHT");
        Assert.Equal((true, false), (manager.settings[0].set, manager.settings[1].set));
        // The two DPAD_UP presses leave slot 0 joined but no longer set. Only the press after 16
        // idle frames below removes it, and slot 1 then moves to index 0 and Portrait1.
        Play("1 jc1.stick=0,1", "1 jc1.DPAD_RIGHT", "1 jc0.DPAD_UP", "1", "1 jc0.DPAD_UP");
        Assert.Equal((false, true), (manager.settings[0].set, manager.settings[1].set));
        Play("16", "1 jc0.DPAD_UP");
        Assert.Equal(new[] { slots[1] }, All<CharacterSelect>());
        Assert.Equal((0, "Portrait1"), (slots[1].playerIndex, slots[1].transform.parent.gameObject.name));
    }

    [Fact]
    public void StartNeedsAllJoinedReadyAndWaitsHalfASecond()
    {
        const string start = "PRESS THE BOTTOM CONTROLLER BUTTON TO START", join = "PRESS THE BOTTOM CONTROLLER BUTTON TO JOIN";
        Game.Start("right", "right", "right");
        Play("click LoadCharacterSelect", "1 jc0.DPAD_RIGHT jc1.DPAD_RIGHT", "1 jc0.stick=0,1 jc1.stick=0,-1", "1 jc0.DPAD_RIGHT jc1.DPAD_RIGHT", "1");
        Assert.Equal(start, Prompt);
        // jc2 joining without readying brings back the join prompt. Leaving with DPAD_UP, or an
        // unready slot being readied, switches the prompt again.
        Play("1 jc2.DPAD_RIGHT", "1");
        Assert.Equal(join, Prompt);
        Play("1 jc2.DPAD_UP", "1");
        Assert.Equal(start, Prompt);
        Play("1 jc1.DPAD_UP", "1");
        Assert.Equal(join, Prompt);
        // A submit 16 frames after everyone is ready still leaves the scene unchanged; one 31
        // frames later reaches LevelSelect.
        Play("1 jc1.DPAD_RIGHT", "15", "1 jc0.DPAD_RIGHT");
        Assert.Equal("CharacterSelect", Scene);
        Play("31", "1 jc0.DPAD_RIGHT");
        Assert.Equal("LevelSelect", Scene);
    }

    [Fact]
    public void EachLevelSpawnsTheReadyPlayersBears()
    {
        foreach (string level in new[] { "Mountaintop", "Volcano", "IceLake" })
        {
            Vehicle[] bears = Level(level, "right", "pad");
            Assert.Equal(new[] { "Red Bear", "Blue Bear" }, bears.Select(b => b.gameObject.name));
            // The pad is player 1, so it answers to A2 and Horizontal2, and its jc_ind is 2.
            Assert.Equal(new[] { (0, 0), (1, 2) }, bears.Select(b => (b.controlType, b.jc_ind)));
            Assert.Equal(new[] { -75f, 75f }, bears.Select(b => b.transform.position.z));
            Assert.Equal(new[] { "0-Red", "1-Blue" }, bears.Select(b => b.transform.GetChild(1).GetComponent<MeshRenderer>().material.name));
            Assert.Equal(new[] { "HUD1", "HUD2" }, All<UIPlayerManager>().Select(h => h.gameObject.name));
            Assert.Equal(bears.Select(b => b.gameObject), Object.FindObjectOfType<PegManager>().bumperCars);
            Assert.Empty(All<CSManager>());
        }
    }

    [Fact]
    public void TheStickDrivesAndSteersAMirroredLeftJoyCon()
    {
        Vehicle left = Level("Mountaintop", "left", "right")[0];
        // In the tests below a right Joy-Con drives forward with stick=-1,0, so 1,0 moving this
        // left one forward from z = -75 shows its stick is mirrored.
        Play("60 jc0.stick=1,0");
        Assert.InRange(left.transform.position.z, -60f, -45f);
        Assert.InRange(left.rb.velocity.magnitude, 30f, 50f);
        Play("30 jc0.stick=0,1");
        Assert.InRange(left.transform.rotation.eulerAngles.y, 89f, 91f);
    }

    [Fact]
    public void ADashCostsFiftyNeedsFiftyAndForwardDriveAndPausesRecharge()
    {
        Vehicle bear = Level()[0];
        Play("1 jc0.DPAD_RIGHT");
        // Without forward drive the press spends nothing, so stamina stays above 100.
        Assert.Equal(100.15f, bear.stamina, 2);
        Play("1", "1 jc0.stick=-1,0 jc0.DPAD_RIGHT", "1");
        Assert.True(bear.rb.velocity.magnitude > 85);
        Play("118");
        // After the dash and 120 more frames, stamina is exactly 50 below the undashed 100.15, so
        // it did not recharge during those frames.
        Assert.Equal(50.15f, bear.stamina, 2);
        Play("30 jc0.stick=0,-1", "1 jc0.stick=-1,0 jc0.DPAD_RIGHT", "1", "1 jc0.stick=-1,0 jc0.DPAD_RIGHT");
        // Stamina between 4 and 5 shows that only the first of the two dashes was paid for; the
        // second, two frames later, found less than 50.
        Assert.InRange(bear.stamina, 4f, 5f);
    }

    [Fact]
    public void ABearMovingForwardPushesTheBearItHits()
    {
        Vehicle[] bears = Level();
        Play("270 jc0.stick=-1,0");
        Assert.True(bears[1].transform.position.z > 76);
        Assert.True(bears[1].transform.Find("Particle System").GetComponent<ParticleSystem>().isPlaying);
        // The particle effect plays only on the bear that was hit, not on the one that drove into
        // it.
        Assert.False(bears[0].transform.Find("Particle System").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void HittingTheObstacleFastMakesTheBearDizzyForThreeSeconds()
    {
        Vehicle bear = Level()[0];
        Play("60 jc0.stick=-1,0", "1 jc0.stick=-1,0 jc0.DPAD_RIGHT", "20 jc0.stick=-1,0");
        Assert.True(bear.dizzy);
        Assert.True(All<UIPlayerManager>()[0].miscEffects[1].GetComponent<Image>().enabled);
        Quaternion heading = bear.transform.rotation;
        // Steering for 160 frames leaves the dizzy bear's heading unchanged; 30 frames more and it
        // is no longer dizzy.
        Play("160 jc0.stick=0,1");
        Assert.Equal(heading, bear.transform.rotation);
        Play("30 jc0.stick=0,1");
        Assert.False(bear.dizzy);
    }

    [Fact]
    public void ASlowBearAtTheEdgeStrugglesAndTenPressesPullItBack()
    {
        Vehicle pad = Level("Mountaintop", "right", "pad")[1];
        Play("100 Vertical2=-1");
        Assert.True(pad.rb.isKinematic);
        // B2 and X2 both count as presses: nine leave the bear held as kinematic, and the tenth
        // frees it and pulls it back inside z = 95.
        for (int press = 0; press < 9; press++) Play("1 B2", "1");
        Assert.True(pad.rb.isKinematic);
        Play("1 X2", "1");
        Assert.False(pad.rb.isKinematic);
        Assert.True(pad.transform.position.z < 95);
    }

    [Fact]
    public void AJoyConBearStrugglesWithRumbleAndShakingPullsItBack()
    {
        Vehicle bear = Level()[1];
        Play("100 jc1.stick=-1,0");
        Assert.True(bear.rb.isKinematic);
        // While the bear struggles, Joy-Con 1's rumble is set to 80, 160 and 1; shaking its gyro
        // for 8 frames frees the bear and zeroes the rumble.
        Assert.Equal(new[] { 80f, 160f, 1f }, JoyconManager.Instance.j[1].rumble);
        Play("8 jc1.gyro=400,0,0", "1");
        Assert.False(bear.rb.isKinematic);
        Assert.Equal(new[] { 0f, 0f, 0f }, JoyconManager.Instance.j[1].rumble);
    }

    [Fact]
    public void AFastBearFallsLosesALifeBelowTheArenaOrInTheDangerZoneAndRespawnsAtRest()
    {
        Vehicle[] bears = Level();
        Play("1 jc1.stick=-1,0 jc1.DPAD_RIGHT", "15 jc1.stick=-1,0");
        Assert.True(bears[1].fellOffLevel);
        Play("100");
        Assert.Equal(2, bears[1].GetComponent<BearInfo>().lives);
        // Bear 1 respawns 301 up over its start at z = 75, at rest, with full stamina.
        Assert.Equal((new Vector3(0, 301, 75), 0f), (bears[1].transform.position, bears[1].rb.velocity.magnitude));
        Assert.InRange(bears[1].stamina, 100f, 100.2f);
        // Bear 0 is first steered for 60 frames, twice the 30 that turned a bear 90 degrees above,
        // before dashing off the edge. It is back at its spawn with one life lost within 40 frames
        // of the dash.
        Play("60 jc0.stick=0,1", "1 jc0.stick=-1,0 jc0.DPAD_RIGHT", "15 jc0.stick=-1,0", "25");
        Assert.Equal((2, new Vector3(0, 301, -75)), (bears[0].GetComponent<BearInfo>().lives, bears[0].transform.position));
    }

    [Fact]
    public void LosingTheLastLifeRemovesTheBearAndEmptiesItsHud()
    {
        Vehicle bear = Level("Mountaintop", "right", "right", "right")[1];
        for (int life = 0; life < 3; life++) Fall("jc1");
        Assert.True(bear == null);
        UIPlayerManager hud = All<UIPlayerManager>()[1];
        // After the third fall the HUD hides all three life icons and drops the stamina bar to 0.
        Assert.Equal(new[] { false, false, false }, hud.localLives.Select(l => l.activeSelf));
        Assert.Equal(0f, hud.bars[1].value);
    }

    [Fact]
    public void TheLastBearLeftWins()
    {
        Level();
        for (int life = 0; life < 3; life++) Fall("jc1");
        Assert.Equal("GameOver", Scene);
        // Players are counted from 0 here, so with two bears the survivor of jc0 is "Player 0".
        Assert.Equal("Player 0 wins!", All<Text>()[0].text);
        Play("click LoadMainMenu");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void PickupsAppearInTheirZoneAndGiveTheirBoostToTheBearThatTouchesThem()
    {
        Vehicle bear = Level()[0];
        Play("597");
        // No pickup exists after 597 frames; one appears within the next 2, inside 2 units of the
        // centre in x and z.
        Assert.Null(Object.FindObjectOfType<PowerUp>());
        Play("2");
        PowerUp pickup = Object.FindObjectOfType<PowerUp>();
        Vector3 first = pickup.transform.position;
        Assert.True(Mathf.Abs(first.x) <= 2 && Mathf.Abs(first.z) <= 2);
        Play("10");
        // Between samples the pickup changes height and is no longer unrotated.
        Assert.NotEqual(first.y, pickup.transform.position.y);
        Assert.NotEqual(Quaternion.identity, pickup.transform.rotation);
        // The bear stops in the zone, so each later pickup touches it as it appears, 10 s after the last.
        Play("116 jc0.stick=-1,0", "100");
        Assert.True(pickup == null);
        var boosts = new[] { (bear.forceAmt, bear.bounceScalar) }.ToList();
        for (int next = 0; next < 3; next++)
        {
            Play("650");
            boosts.Add((bear.forceAmt, bear.bounceScalar));
        }
        // The first boost depends on which kind appeared: a speed boost doubles forceAmt from 80
        // to 160, and the other kind raises bounceScalar from 1000 to 1500.
        Assert.Equal((pickup is SpeedBoost ? 160f : 80f, pickup is SpeedBoost ? 1000f : 1500f), boosts[0]);
        // All four samples hold a boost and both kinds appear, so every pickup gives one of these
        // two pairs and no sample falls back to the base (80, 1000).
        Assert.Equal(new[] { (80f, 1500f), (160f, 1000f) }, boosts.Distinct().OrderBy(b => b.Item1));
        Play("300");
        Assert.Equal((80f, 1000f), (bear.forceAmt, bear.bounceScalar));
    }

    [Fact]
    public void SpeedBoostsStackAndEachWearsOff()
    {
        Vehicle bear = Level()[0];
        bear.StartSpeedPowerUp(5f);
        Play("60");
        bear.StartSpeedPowerUp(5f);
        // Each boost doubles forceAmt: 80 to 160 to 320. After 250 more frames only the first has
        // worn off, and 60 later so has the second.
        Assert.Equal(320f, bear.forceAmt);
        Play("250");
        Assert.Equal(160f, bear.forceAmt);
        Play("60");
        Assert.Equal(80f, bear.forceAmt);
    }

    [Fact]
    public void TheHudShowsLivesStaminaBounceAndDizziness()
    {
        Vehicle bear = Level()[1];
        Fall("jc1");
        UIPlayerManager hud = All<UIPlayerManager>()[1];
        // One fall leaves two of the three life icons shown.
        Assert.Equal(new[] { true, true, false }, hud.localLives.Select(l => l.activeSelf));
        Assert.Equal(bear.stamina, hud.bars[1].value);
        // The bounce value after one fall reads 1.25x, and the dizziness icon stays off.
        Assert.Equal("1.25x", hud.bounceValue.text);
        Assert.False(hud.miscEffects[1].GetComponent<Image>().enabled);
    }
}
