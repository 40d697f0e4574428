/*
 * Plays matches on the game's maps and checks the rules inside a match: the matchmaking countdown,
 * touch steering and rolls, auto-aim shots and rockets, bot targeting and warnings, rings,
 * building crashes and respawn, height limits, and the airspace wall. Each test fixes
 * UnityEngine.Random with InitState before starting, so spawns and bot choices repeat from run to
 * run. It then places planes and rings with Put or direct positions, so the rule under test is
 * reached quickly; everything after that comes from stepping frames. Until and Play.Wait advance
 * time, and many assertions check the durations Until returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The match on the example's map: StartGame, touches and frames; planes, rings and buildings only
/// placed where a rule needs them, everything else from the scripts and the physics stand-in.
/// </summary>
public class MatchTests
{
    /// <summary>Runs frames until the condition holds (at most the given seconds); the time it took.</summary>
    static float Until(Func<bool> condition, float seconds = 10f)
    {
        // The condition is checked before each frame, so one already true returns 0. A return at
        // or just past the limit means it never held, which several tests use to assert that
        // something did not happen.
        float start = Time.time;
        while (!condition() && Time.time - start < seconds) Host.Step();
        return Time.time - start;
    }

    /// <summary>A start with the given PlayerPrefs, back from the missions if they open, then StartGame until the match runs.</summary>
    static GameManager Match(params (string, object)[] prefs) => Match(1, prefs);

    static GameManager Match(int scene, params (string, object)[] prefs)
    {
        GameManager g = Play.Fresh(4f, prefs);
        // Fresh starts on scene 1. Another map is loaded and given one step plus 4 s to start, and
        // its new GameManager replaces the first.
        if (scene != 1)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            Host.Step();
            Play.Wait(4f);
            g = Play.Game;
        }
        // The missions screen opens on the menu only with some prefs, so it is closed only when
        // shown.
        if (Play.Active("Missions")) Play.Do("tap Missions OnPointerUp ARROW_BACK", "wait 1");
        Play.Do("tap GameManager OnButtonClicked StartGame");
        Until(() => g.gameAlive);
        return g;
    }

    /// <summary>The world point the given distance from the camera that projects onto the crosshair.</summary>
    static Vector3 OnCrosshair(float distance)
    {
        Transform cam = Camera.main.transform;
        // Screen.height / 2 / tan 30° is the focal length in pixels for a 60° vertical field of
        // view. Dividing the crosshair's pixel offset by it gives the tangent of its angle: with a
        // height of 1000 the focal length is about 866, so an offset of 86.6 px gives y = 0.1.
        float y = Play.Find<Image>("Crosshair").rectTransform.anchoredPosition.y / (Screen.height / 2f / (float)Math.Tan(Math.PI / 6));
        // The point lies `distance` along the camera's forward axis and y * distance above it, so
        // it projects onto the crosshair.
        return cam.position + cam.rotation * new Vector3(0, y, 1) * distance;
    }

    /// <summary>
    /// Red is the colour the crosshair takes once auto-aim has locked on.
    /// </summary>
    static bool Red(GameManager g) => g.Crosshair.GetComponent<Image>().color == Color.red;

    [Fact]
    public void AFirstMatchFromStartGamePlaysToItsLastSecondOnTouchesAlone()
    {
        // Seed 2 fixes the spawns and bot choices this whole-match run depends on.
        UnityEngine.Random.InitState(2);
        GameManager g = Play.Fresh(4f);
        Transform pl = g.Airplanes[0], car = Play.Find<Transform>("Car_0");
        Vector3 carStart = car.position;
        Play.Do("tap GameManager OnButtonClicked StartGame");
        Assert.False(g.Main_Menu_Animator.gameObject.activeSelf);
        Assert.True(Play.Active("Page_0"));
        var dots = new List<string>();
        // Records each change of PointsText while the search runs; the search ends when SearchText
        // reads "Match found!".
        float search = Until(() => { if (dots.LastOrDefault() != g.PointsText.text) dots.Add(g.PointsText.text); return g.SearchText.text == "Match found!"; });
        Assert.Equal(5f, search, 1);
        // The dots cycle from two to five and back to one, twice, then clear when the match is
        // found.
        Assert.Equal(new[] { "..", "...", "....", ".....", ".", "..", "...", "....", ".....", ".", "" }, dots);
        // From "Match found!" to gameAlive takes 0.7 to 0.8 s.
        Assert.InRange(Until(() => g.gameAlive), 0.7f, 0.8f);
        Assert.False(Play.Active("Tutorial"));
        Host.Step();
        // One step after the start, the first match shows 01:29, so it lasts 90 s.
        Assert.Equal("01:29", g.TimerText.text);
        Assert.Null(g.transform.parent);
        Assert.True(g.GetComponent<SmoothFollow>().enabled);
        Assert.All(g.Airplanes, p => Assert.True(p.GetComponent<Control>().enabled));
        Assert.True(g.Walls.activeSelf && g.Names.activeSelf && g.Crosshair.activeSelf && Play.Active("TimerBG") && Play.Active("FirstRank"));
        int carRings = g.CarRings.Count(r => r.activeSelf);
        Assert.InRange(carRings, 1, 4);

        // A finger down and three small drags left bank the plane and move the crosshair; a long one rolls.
        Play.Do("press 375 700", "drag 360 700", "drag 345 700", "drag 330 700", "wait 0.5");
        // eulerAngles.x is the bank here, since the plane flies along its local x axis.
        float bank = pl.eulerAngles.x;
        Assert.InRange(bank, 5f, 55f);
        Assert.True(Play.Find<Image>("Crosshair").rectTransform.anchoredPosition.x < -10);
        // A further 40 px drag is long enough to trigger a roll.
        Play.Do("drag 290 700");
        Assert.Equal("RollLeft", pl.GetComponent<Animator>().triggers.Last());

        // Holding on, the auto-aim scores on the bots flying across; bots score and die meanwhile.
        bool labelShown = false, botDown = false;
        var lastSeconds = new List<string>();
        // 95 s covers the 90 s match. labelShown and botDown latch true once seen, and each new
        // text of the last-five-seconds counter is kept.
        Until(() =>
        {
            labelShown |= UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.name == "Name" && t.enabled);
            botDown |= g.AirplanesComponents.Skip(1).Any(a => !a.NameText.transform.parent.gameObject.activeSelf);
            if (g.Last5SecondText.gameObject.activeSelf && lastSeconds.LastOrDefault() != g.Last5SecondText.text) lastSeconds.Add(g.Last5SecondText.text);
            return !g.gameAlive;
        }, 95f);
        Assert.Equal(new[] { "5", "4", "3", "2", "1" }, lastSeconds);
        Assert.Equal("00:00", g.TimerText.text);
        // Scores come in steps of 50.
        Assert.True(g.score > 0 && g.score % 50 == 0, "score " + g.score);
        Assert.True(labelShown && botDown);
        Assert.Contains(g.AirplanesComponents.Skip(1), a => a.currentScore >= 1000);
        Assert.NotEqual(carStart, car.position);
        Assert.Empty(Host.Errors);
    }

    /// <summary>Puts a plane at the point heading the given way (it flies along its local x).</summary>
    static void Put(Transform plane, Vector3 position, float heading)
    {
        plane.position = position;
        // Heading 0 points the local x axis along world +x, so a plane put at x = -40 flies toward
        // x = -25.
        plane.rotation = Quaternion.Euler(0, heading, 0);
    }

    [Theory]
    [InlineData(0, -1, 1, 1f)]
    [InlineData(1, 100, 11, 1.2f)]
    public void AutoAimLocksOnABotAtTheCrosshairAndFiresItsRocketWhenTheChargeIsFull(int matchCounter, int lp, int rocketLevel, float charge)
    {
        UnityEngine.Random.InitState(5);
        GameManager g = Match(("Match_Counter", matchCounter), ("First_Start", matchCounter), ("Current_LP_Score", lp), ("RocketFrequencyLvl", rocketLevel));
        Transform pl = g.Airplanes[0], bot = g.Airplanes[1], spawn = pl.Find("BulletSpawn");
        // The bot sits 60 units out on the crosshair line, heading the same way as the player, so
        // it stays there.
        Put(bot, OnCrosshair(60), pl.eulerAngles.y);
        Host.Step();
        // There is no lock before the finger is down.
        Assert.False(Red(g));
        Play.Do("press 375 700");
        Assert.InRange(Until(() => Red(g), 1f), 0f, 0.12f);
        var rockets = Play.Find<BulletPool>("RocketPool").GetComponentsInChildren<Bullet>(true);
        var bullets = Play.Find<BulletPool>("BulletPool").GetComponentsInChildren<Bullet>(true);
        // Each bullet starts at 2, above any lerpTimer, so its first real shot counts. A shot is
        // counted when a bullet's lerpTimer drops while it is within 5 units of the spawn, which
        // marks a fresh fire rather than a bullet in flight.
        var last = bullets.ToDictionary(b => b, b => 2f);
        int shots = 0;
        float fired = Until(() =>
        {
            foreach (Bullet b in bullets)
            {
                // A bullet that is inactive or has no destination reads as 2, so one reused from
                // the pool still shows a drop.
                float lerp = b.gameObject.activeSelf && b.hasDestination ? b.lerpTimer : 2f;
                if (lerp < last[b] && (b.transform.position - spawn.position).magnitude < 5) shots++;
                last[b] = lerp;
            }
            // The rocket counts as fired once one has a destination, has barely begun its lerp,
            // and is within 3 units of the spawn.
            return rockets.Any(r => r.hasDestination && r.lerpTimer < 0.1f && (r.transform.position - spawn.position).magnitude < 3);
        }, 2f);
        Assert.Equal(charge, fired, 1);
        Assert.Equal(charge < 1.1f ? 3 : 4, shots);

        Until(() => g.score > 0, 1f);
        // The first score after the rocket is 150, shown as +150$, and it puts the player first.
        Assert.Equal(150, g.score);
        Assert.Equal("+150$", g.ScorePointTexts[0].text);
        Assert.Equal("1st", g.RankTexts[0].text);
        Assert.True(g.CrosshairCrone.activeSelf);
        Text label = g.AirplanesComponents[1].NameText;
        Assert.True(label.enabled);
        // The bot's name label should sit 55 px left of and 40 px above the bot's screen point,
        // within 20 px.
        Vector2 labelAt = (Vector2)Camera.main.WorldToScreenPoint(bot.position) + new Vector2(-55, 40);
        Assert.True(((Vector2)label.transform.parent.position - labelAt).magnitude < 20);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AnAutoAimBulletFliesAtItsSpeedOnAPhoneAtThirtyFramesASecondToo()
    {
        UnityEngine.Random.InitState(5);
        GameManager g = Match();
        // At 30 frames a second each step is longer, and the bullet's speed must not depend on
        // that.
        Application.targetFrameRate = 30;
        Transform pl = g.Airplanes[0], bot = g.Airplanes[1], spawn = pl.Find("BulletSpawn");
        Put(bot, OnCrosshair(60), pl.eulerAngles.y);
        Play.Do("press 375 700");
        var bullets = Play.Find<BulletPool>("BulletPool").GetComponentsInChildren<Bullet>(true);
        Bullet shot = null;
        // Waits for a bullet just fired: active, aimed, with lerp under 0.1, and near the spawn.
        Until(() => (shot = bullets.FirstOrDefault(b => b.gameObject.activeSelf && b.hasDestination && b.lerpTimer < 0.1f && (b.transform.position - spawn.position).magnitude < 5)) != null, 2f);
        float distance = (pl.position - bot.position).magnitude, lerp = shot.lerpTimer, start = Time.time;
        Play.Wait(0.15f);
        // The lerp rate times the distance is the bullet's speed; the test expects 65 * 1.25 =
        // 81.25 units a second, within 5%. At 60 units that rate is about 1.35 a second.
        Assert.InRange((shot.lerpTimer - lerp) / (Time.time - start) / (65 * 1.25f / distance), 0.95f, 1.05f);
    }

    [Fact]
    public void ASecondMatchAutoRocketIsWarnedAndARollOnceItIsAQuarterAlongDodgesIt()
    {
        UnityEngine.Random.InitState(3);
        GameManager g = Play.Fresh(4f, ("Match_Counter", 1), ("First_Start", 0));
        Play.Do("tap Missions OnPointerUp ARROW_BACK", "wait 1", "tap GameManager OnButtonClicked StartGame");
        // A second match finds its opponents in 3 to 4.5 s, sooner than the first match's 5 s.
        Assert.InRange(Until(() => g.SearchText.text == "Match found!"), 3f, 4.5f);
        Until(() => g.gameAlive);
        Host.Step();
        // A second match lasts 60 s.
        Assert.Equal("00:59", g.TimerText.text);

        // A roll with no rocket coming earns nothing.
        Play.Do("press 375 700", "drag 330 700", "release");
        Assert.Equal("RollLeft", g.Airplanes[0].GetComponent<Animator>().triggers.Last());
        Assert.Equal(0, g.score);
        // The rocket warning appears 5 to 24.1 s after that roll.
        Assert.InRange(Until(() => g.TargetWarningImageLeft.gameObject.activeSelf, 25f), 5f, 24.1f);
        // 0.3 s after the warning, a right roll dodges the rocket for 500.
        Play.Do("wait 0.3", "press 375 700", "drag 420 700");
        Assert.Equal(500, g.score);
        Assert.Equal("Show", g.DodgedAnimator.triggers.Last());
        Assert.False(g.TargetWarningImageLeft.gameObject.activeSelf || g.TargetWarningImageRight.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(0, -1, false)]
    [InlineData(1, 2500, true)]
    public void BotsTakeThePlayerAsTargetFromTheSecondMatchByTheirClassChance(int matchCounter, int lp, bool targeted)
    {
        UnityEngine.Random.InitState(4);
        GameManager g = Match(("Match_Counter", matchCounter), ("First_Start", matchCounter), ("Current_LP_Score", lp));
        Transform pl = g.Airplanes[0], bot = g.Airplanes[1];
        // Both planes head along +x at the same height. The bot starts 20 units behind and 40 to
        // the side, so it is not yet on the player.
        Put(pl, new Vector3(-140, 22.75f, 0), 0);
        Put(bot, new Vector3(-160, 22.75f, 40), 0);
        Play.Wait(0.1f);
        // Then the bot is put 8 units straight behind the player on the same heading; right is the
        // flight direction here.
        Put(bot, pl.position - pl.right * 8, pl.eulerAngles.y);
        Play.Wait(0.2f);
        Assert.True(bot.GetComponent<Control>().targetFocused);
        // Until returns under 1.5 only if the warning appeared.
        Assert.Equal(targeted, Until(() => g.TargetWarningImageLeft.gameObject.activeSelf, 1.5f) < 1.5f);
        Play.Wait(0.4f);
        // Smoke on the player's plane follows only in the targeted row.
        Assert.Equal(targeted, g.AirplanesComponents[0].SmokeSystem.isPlaying);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StartGamePutsTheSeventeenRingsOnSeventeenDifferentSpawnPointsOfTheMap()
    {
        GameManager g = Match();
        Vector3[] spawns = g.Ring_Spawnpositions.Select(s => s.position).ToArray();
        // Gives the index of the spawn point each ring sits on, within 0.01, or -1 if none.
        int[] at = g.Rings.Select(r => Array.FindIndex(spawns, p => (p - r.position).magnitude < 0.01f)).ToArray();
        Assert.DoesNotContain(-1, at);
        Assert.Equal(17, at.Distinct().Count());
        // There are twenty distinct points for seventeen rings, so three stay empty.
        Assert.Equal(20, spawns.Distinct().Count());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ARingScoresOnlyForThePlaneThatPassesThroughIt(int plane)
    {
        UnityEngine.Random.InitState(6);
        GameManager g = Match();
        Transform flyer = g.Airplanes[plane], ring = g.Rings[0];
        Put(flyer, new Vector3(-40, 22.75f, 0), 0);
        // The ring is 15 units ahead on the flight line.
        ring.position = new Vector3(-25, 22.75f, 0);
        // Waits for the ring's second child to turn active before timing the pass.
        Until(() => ring.GetChild(1).gameObject.activeSelf, 3f);
        Vector3 at = flyer.position;
        Play.Wait(0.5f);
        // Whichever plane passes gets the shield, but only the player scores.
        Assert.True(flyer.Find("SphereShield").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(plane == 0 ? 300 : 0, g.score);
        if (plane == 0)
        {
            // While boosted, the plane covers 25 to 33.1 units a second over the 0.5 s.
            Assert.InRange((flyer.position - at).magnitude / 0.5f, 25f, 33.1f);
            Assert.Equal("+300$", g.ScorePointTexts[0].text);
            Assert.True(flyer.Find("Confetti").gameObject.activeSelf);
        }
        // Two seconds after the pass the ring is gone, and by 5.2 s the shield has stopped.
        Play.Wait(1.5f);
        Assert.False(ring.gameObject.activeSelf);
        Play.Wait(3.2f);
        Assert.False(flyer.Find("SphereShield").GetComponent<ParticleSystem>().isPlaying);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AGameOverDuringARingBoostStopsThePlane()
    {
        UnityEngine.Random.InitState(6);
        GameManager g = Match();
        Transform pl = g.Airplanes[0], ring = g.Rings[0];
        Put(pl, new Vector3(-40, 22.75f, 0), 0);
        ring.position = new Vector3(-25, 22.75f, 0);
        Until(() => ring.GetChild(1).gameObject.activeSelf, 3f);
        // The match ends while the boost is running, and the plane must then hold still for 2 s.
        g.timer = 0.05f;
        Play.Wait(0.1f);
        Assert.False(g.gameAlive);
        Vector3 at = pl.position;
        Play.Wait(2f);
        Assert.Equal(at, pl.position);
    }

    [Fact]
    public void AFirstMatchHasNoAutoRocketEvenAfterThePlayerDies()
    {
        UnityEngine.Random.InitState(11);
        GameManager g = Match();
        Play.Wait(1f);
        // Three hits from the first bot kill the player and open the respawn panel.
        for (int i = 0; i < 3; i++) g.AirplanesComponents[0].OnHit(false, g.AirplanesComponents[1].airplaneName);
        Assert.True(Play.Active("RespawnPanel"));
        // Until returning the full 30 s means no rocket warning came during or after the respawn.
        Assert.Equal(30f, Until(() => g.TargetWarningImageLeft.gameObject.activeSelf || g.TargetWarningImageRight.gameObject.activeSelf, 30f), 0);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BuildingHitsTurnThePlaneAndSmokeFireAndKillItOnceInTwoSecondsThenItRespawns()
    {
        UnityEngine.Random.InitState(7);
        // Defense level 2 and respawn speed level 5 set the hit counts and timings checked below.
        GameManager g = Match(("DefenseLvl", 2), ("RespawnSpeedLvl", 5));
        Transform pl = g.Airplanes[0];
        Airplane plane = g.AirplanesComponents[0];
        // Crash moves the plane to the origin and, 0.05 s later, to a point that the assertions
        // show counts as a building hit.
        void Crash(float wait) { Put(pl, new Vector3(0, 22.75f, 0), 0); Play.Wait(0.05f); Put(pl, new Vector3(12, 22.75f, 24.7f), 0); Play.Wait(wait); }

        Play.Wait(1.6f);
        Crash(0.5f);
        // The first hit turns the plane to heading 90 and shakes the camera and the plane. It
        // neither smokes nor shields it.
        Assert.Equal(90f, pl.eulerAngles.y, 0);
        Assert.True(g.GetComponent<CameraShakeSimple>().IsInvoking("CameraShake"));
        Assert.Equal("Shake", pl.GetComponent<Animator>().triggers.Last());
        Assert.False(plane.SmokeSystem.isPlaying);
        Assert.False(pl.Find("SphereShield").GetComponent<ParticleSystem>().isPlaying);
        Crash(0.5f);
        // The second hit starts smoke; the third, 0.5 s later, does not yet start fire.
        Assert.True(plane.SmokeSystem.isPlaying);
        Crash(0.5f);
        Assert.False(plane.FireSystem.isPlaying);
        Play.Wait(1f);
        Crash(0.5f);
        // After a 1 s pause, the next hit starts fire.
        Assert.True(plane.FireSystem.isPlaying);
        Play.Wait(1.6f);
        // The last hit, 1.6 s after the fire, kills the plane.
        Crash(0f);
        Until(() => Play.Active("RespawnPanel"), 1f);
        Assert.Equal("Killed by:\nyourself", g.KilledByText.text);
        Assert.False(g.Crosshair.activeSelf);
        // The panel closes after 3.6 s with the plane back on one of the spawn positions, and the
        // crosshair returns 3.5 s after that.
        Assert.Equal(3.6f, Until(() => !Play.Active("RespawnPanel"), 5f), 1);
        Assert.Contains(pl.position, g.SpawnPositions);
        Assert.Equal(3.5f, Until(() => g.Crosshair.activeSelf, 5f), 1);
        Assert.True(pl.GetComponent<Control>().currentControllable);
        Assert.Empty(Host.Errors);
    }

    [Theory]
    [InlineData(1, 4f, 41.5f)]
    [InlineData(2, 13.5f, 86f)]
    [InlineData(3, .75f, 60f)]
    public void GroundAndRoofHoldThePlaneWithinTheMapsLimits(int scene, float ground, float roof)
    {
        UnityEngine.Random.InitState(8);
        GameManager g = Match(scene);
        Transform pl = g.Airplanes[0];
        float low = float.MaxValue, high = float.MinValue;
        // The plane starts 4 above the ground, and upward drags in 30 px steps send it down. The
        // lowest height reached over 2 s must be the ground.
        Put(pl, new Vector3(-35, ground + 4, 0), 0);
        Play.Do("press 375 700", "drag 375 670", "drag 375 640", "drag 375 610", "drag 375 580", "drag 375 550");
        Until(() => { low = Mathf.Min(low, pl.position.y); return false; }, 2f);
        Play.Do("release", "wait 0.5");
        // Then it starts 4 below the roof, and downward drags send it up.
        Put(pl, new Vector3(-35, roof - 4, 0), 0);
        Play.Do("press 375 700", "drag 375 730", "drag 375 760", "drag 375 790", "drag 375 820", "drag 375 850");
        Until(() => { high = Mathf.Max(high, pl.position.y); return false; }, 2f);
        // The heights must match to two decimals.
        Assert.Equal(ground, low, 2);
        Assert.Equal(roof, high, 2);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LeavingTheAirspaceTurnsThePlaneBackToTheMiddleAndTheWallFadesInNearIt()
    {
        UnityEngine.Random.InitState(9);
        GameManager g = Match();
        Transform pl = g.Airplanes[0];
        var wall = Play.Find<MeshRenderer>("Wall_0");
        Host.Step();
        // The wall starts fully transparent.
        Assert.Equal(0f, wall.sharedMaterial.color.a);
        // At x = 150, heading +x, the plane flies out toward the limit.
        Put(pl, new Vector3(150, 22.75f, 0), 0);
        Until(() => !pl.GetComponent<Control>().currentControllable, 3f);
        // Control is taken away between x = 180 and 183.
        Assert.InRange(pl.position.x, 180f, 183f);
        Assert.True(wall.sharedMaterial.color.a > 0);
        Until(() => pl.GetComponent<Control>().currentControllable, 2f);
        Play.Wait(0.5f);
        Assert.True(pl.position.x < 180f);
        // Back in control, the plane heads 180 degrees and is inside x = 180 again.
        Assert.Equal(180f, pl.eulerAngles.y, 0);
        Assert.Empty(Host.Errors);
    }
}
