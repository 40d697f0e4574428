/*
 * Checks a first launch with no stored prefs: the game reaches scene 1 with GDPR stored as 0 and
 * GDPR_SET as 1, AppStart set, a 90 s timer and the loading screen up, and 1.5 s later the loading
 * content is destroyed and the menu shows level 1, 0/500 and WOOD.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void ColdStartReachesTheMainMenuThroughConsentAndTheLoadingScreen()
    {
        GameManager game = Play.Fresh(1f);

        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, PlayerPrefs.GetInt("GDPR", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("GDPR_SET"));
        Assert.True(StartScene.AppStart);
        Assert.Equal(90f, game.timer);
        Assert.True(Play.Active("Loading_Content"));
        Assert.False(game.Main_Menu_Animator.gameObject.activeSelf);

        Play.Wait(1.5f);
        Assert.True(game.Loading_Content == null);
        Assert.True(game.Main_Menu_Animator.gameObject.activeInHierarchy);
        Assert.Equal("Lv 1", game.LevelText.text);
        Assert.Equal("0/500", game.LevelProgressText.text);
        Assert.Equal("WOOD Class", game.TheLeagueBar.CurrentClassText.text);
        Assert.Empty(Host.Errors);
    }
}
