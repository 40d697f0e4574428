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
        float start = Time.time;
        while (!condition() && Time.time - start < seconds) Host.Step();
        return Time.time - start;
    }

    /// <summary>A start with the given PlayerPrefs, back from the missions if they open, then StartGame until the match runs.</summary>
    static GameManager Match(params (string, object)[] prefs)
    {
        GameManager g = Play.Fresh(4f, prefs);
        if (Play.Active("Missions")) Play.Do("tap Missions OnPointerUp ARROW_BACK", "wait 1");
        Play.Do("tap GameManager OnButtonClicked StartGame");
        Until(() => g.gameAlive);
        return g;
    }

    /// <summary>The world point the given distance from the camera that projects onto the crosshair.</summary>
    static Vector3 OnCrosshair(float distance)
    {
        Transform cam = Camera.main.transform;
        float y = Play.Find<Image>("Crosshair").rectTransform.anchoredPosition.y / (Screen.height / 2f / (float)Math.Tan(Math.PI / 6));
        return cam.position + cam.rotation * new Vector3(0, y, 1) * distance;
    }

    static bool Red(GameManager g) => g.Crosshair.GetComponent<Image>().color == Color.red;

    [Fact]
    public void AFirstMatchFromStartGamePlaysToItsLastSecondOnTouchesAlone()
    {
        UnityEngine.Random.InitState(2);
        GameManager g = Play.Fresh(4f);
        Transform pl = g.Airplanes[0], car = Play.Find<Transform>("Car_0");
        Vector3 carStart = car.position;
        Play.Do("tap GameManager OnButtonClicked StartGame");
        Assert.False(g.Main_Menu_Animator.gameObject.activeSelf);
        Assert.True(Play.Active("Page_0"));
        var dots = new List<string>();
        float search = Until(() => { if (dots.LastOrDefault() != g.PointsText.text) dots.Add(g.PointsText.text); return g.SearchText.text == "Match found!"; });
        Assert.Equal(5f, search, 1);
        Assert.Equal(new[] { "..", "...", "....", ".....", ".", "..", "...", "....", ".....", ".", "" }, dots);
        Assert.InRange(Until(() => g.gameAlive), 0.7f, 0.8f);
        Assert.False(Play.Active("Tutorial"));
        Host.Step();
        Assert.Equal("01:29", g.TimerText.text);
        Assert.Null(g.transform.parent);
        Assert.True(g.GetComponent<SmoothFollow>().enabled);
        Assert.All(g.Airplanes, p => Assert.True(p.GetComponent<Control>().enabled));
        Assert.True(g.Walls.activeSelf && g.Names.activeSelf && g.Crosshair.activeSelf && Play.Active("TimerBG") && Play.Active("FirstRank"));
        int carRings = g.CarRings.Count(r => r.activeSelf);
        Assert.InRange(carRings, 1, 4);

        // A finger down and three small drags left bank the plane and move the crosshair; a long one rolls.
        Play.Do("press 375 700", "drag 360 700", "drag 345 700", "drag 330 700", "wait 0.5");
        float bank = pl.eulerAngles.x;
        Assert.InRange(bank, 5f, 55f);
        Assert.True(Play.Find<Image>("Crosshair").rectTransform.anchoredPosition.x < -10);
        Play.Do("drag 290 700");
        Assert.Equal("RollLeft", pl.GetComponent<Animator>().triggers.Last());

        // Holding on, the auto-aim scores on the bots flying across; bots score and die meanwhile.
        bool labelShown = false, botDown = false;
        var lastSeconds = new List<string>();
        Until(() =>
        {
            labelShown |= UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.name == "Name" && t.enabled);
            botDown |= g.AirplanesComponents.Skip(1).Any(a => !a.NameText.transform.parent.gameObject.activeSelf);
            if (g.Last5SecondText.gameObject.activeSelf && lastSeconds.LastOrDefault() != g.Last5SecondText.text) lastSeconds.Add(g.Last5SecondText.text);
            return !g.gameAlive;
        }, 95f);
        Assert.Equal(new[] { "5", "4", "3", "2", "1" }, lastSeconds);
        Assert.Equal("00:00", g.TimerText.text);
        Assert.True(g.score > 0 && g.score % 50 == 0, "score " + g.score);
        Assert.True(labelShown && botDown);
        Assert.Contains(g.AirplanesComponents.Skip(1), a => a.currentScore >= 1000);
        Assert.NotEqual(carStart, car.position);
        Assert.Empty(Host.Errors);
    }
}
