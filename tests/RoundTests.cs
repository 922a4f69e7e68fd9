/*
 * Plays whole games through the title, rounds, ending, ranking, collection and results screens,
 * and checks timings, scores, saved prefs and what is shown. The helpers chain: Round waits 6.3 s
 * for play to begin, gives one side all 30 areas and waits 6.1 s for the next round to load;
 * ToRanking runs three rounds and the 20.1 s ending; ToResults presses through two screens. Win
 * counts are static GameManager fields, so each test starts from a reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using TGS;
using Xunit;

public class RoundTests
{
    public RoundTests() => Play.Reset();

    static string Text(GameObject o) => o.GetComponent<TextMeshProUGUI>().text;
    static int Played(GameManager gm, AudioClip clip) => gm.GetComponent<AudioSource>().played.Count(p => p.clip == clip);

    // A dominion round from its start: once play has begun, one side takes all 30 areas; 6.1 s later
    // the next round has just loaded, or the ending has begun.
    static GameManager Round(bool alliesWin, Action<GameManager> begun = null)
    {
        // gm is the current round's manager; the next round loads a new one, so the return value
        // is looked up again.
        var gm = Play.Manager;
        Host.Run("6.3");
        begun?.Invoke(gm);
        for (int i = 0; i < 30; i++)
            if (alliesWin) gm.FriendAreaPlus(); else gm.EnemyAreaPlus();
        // The round ends 2 s after the thirtieth area and the next loads 4 s after that, so 6.1 s
        // lands just past the load.
        Host.Run("6.1");
        return Play.Manager;
    }

    // A dominion game that the allies win two rounds to one, to its ranking panel.
    static GameManager ToRanking(Action<GameManager> inLastRound = null)
    {
        Play.StartGame(true);
        Round(true);
        Round(false);
        var gm = Round(true, inLastRound);
        // The ranking panel is still hidden 12 s into the ending and shown 8.1 s later, hence
        // 20.1.
        Host.Run("20.1");
        return gm;
    }

    // From the ranking through the collection to the results.
    static void ToResults()
    {
        // Each press is followed by 2.6 s for the next screen: ranking to collection, then
        // collection to results.
        Host.Run("0.1 Joystick1Button0");
        Host.Run("2.6");
        Host.Run("0.1 Joystick1Button0");
        Host.Run("2.6");
    }

    [Fact]
    public void TheTitleChoosesTheTimedOrTheDominionGame()
    {
        foreach (var (key, dominion) in new[] { ("Joystick1Button0", false), ("Joystick1Button1", true) })
        {
            Play.Load("Title");
            Host.Run("0.1 " + key);
            // Either button loads Main at round one, and the chosen mode is kept in the static
            // Title3.modeSelect.
            Assert.Equal("Main", SceneManager.activeScene);
            Assert.Equal(dominion, Title3.modeSelect);
            Assert.Equal("ROUND 1", Text(Play.Manager.roundText));
        }
    }

    [Fact]
    public void ARoundStartsHiddenThenPlaysTheStartSoundAndBeginsPlay()
    {
        Play.StartGame(true);
        var gm = Round(true);
        Assert.Equal("ROUND 2", Text(gm.roundText));
        Assert.True(gm.roundObject.activeSelf);
        // After the first round the ending, ranking, win and result objects are hidden again, and
        // the grid shows no highlight.
        Assert.DoesNotContain(gm.iconPanel.Concat(new[] { gm.rankingPanel, gm.gameOverText, gm.endingCamera, gm.endingCastle,
            gm.endingBGM, gm.bgm, gm.friendWinObject, gm.enemyWinObject, gm.winImage[0] }), o => o.activeSelf);
        var grid = TerrainGridSystem.instance;
        Assert.True(grid.highlightMode == HighlightMode.None && !grid.highlighted && grid.territoryHighlightColor.a == 0f);
        // The start sound plays between 1.5 and 2.5 s into this wait, and the music and first win
        // marker appear between 5.5 and 6.5 s.
        Host.Run("1.5");
        Assert.Equal(0, Played(gm, gm.beginSound));
        Host.Run("1");
        Assert.Equal(1, Played(gm, gm.beginSound));
        Host.Run("3");
        Assert.False(gm.bgm.activeSelf);
        Host.Run("1");
        Assert.True(gm.bgm.activeSelf && gm.winImage[0].activeSelf);
        // winImage[0] marks the one allied win; winImage[1] and enemyWinImage[0] stay off and the
        // round banner is gone once play begins.
        Assert.False(gm.winImage[1].activeSelf || gm.enemyWinImage[0].activeSelf || gm.roundObject.activeSelf);
    }

    [Fact]
    public void TheTimedGameCountsDownFromTwoMinutes()
    {
        var gm = Play.StartGame();
        Host.Run("6.3");
        Assert.True(gm.countdownText.gameObject.activeSelf);
        // The timed game shows 02:00 when play begins and 01:50 ten seconds later.
        Assert.Equal("02:00", gm.countdownText.text);
        Host.Run("10");
        Assert.Equal("01:50", gm.countdownText.text);
    }

    [Fact]
    public void FiftySecondsAfterPlayBeginsTheTrialGoesBackToTheTitle()
    {
        Play.StartGame();
        Host.Run("6.3");
        // Play begins at 6.3 s; the trial ends between 49.8 and 50.1 s after that, returning to
        // Title with both win counts at zero.
        Host.Run("49.8");
        Assert.Equal("Main", SceneManager.activeScene);
        Host.Run("0.3");
        Assert.Equal("Title", SceneManager.activeScene);
        Assert.Equal(0, GameManager.friendWin + GameManager.enemyWin);
    }

    [Fact]
    public void TheTrialLimitHoldsOnTheRankingToo()
    {
        var gm = ToRanking();
        Assert.True(gm.rankingPanel.activeSelf);
        // With the ranking shown, the game still returns to Title between 23.5 and 24 s later.
        Host.Run("23.5");
        Assert.Equal("Main", SceneManager.activeScene);
        Host.Run("0.5");
        Assert.Equal("Title", SceneManager.activeScene);
    }

    [Fact]
    public void InDominionTheThirtiethAreaEndsTheRoundTwoSecondsLater()
    {
        var gm = Play.StartGame(true);
        Host.Run("6.3");
        Assert.False(gm.countdownText.gameObject.activeSelf);
        for (int i = 0; i < 29; i++) gm.FriendAreaPlus();
        Host.Run("3");
        Assert.False(gm.friendWinObject.activeSelf);
        // The thirtieth area is taken here; 1.9 s later the round has not ended, and by 2.1 s it
        // has.
        gm.FriendAreaPlus();
        Host.Run("1.9");
        Assert.False(gm.friendWinObject.activeSelf);
        gm.FriendAreaPlus();
        Host.Run("0.2");
        Assert.True(gm.friendWinObject.activeSelf);
        // A capture after the thirtieth does not end the round again.
        Host.Run("2");
        // One win sound and one allied win, despite two captures at or past thirty.
        Assert.Equal(1, Played(gm, gm.winSound));
        Assert.Equal(1, GameManager.friendWin);
    }

    [Fact]
    public void AnAreaGainFlashesItsImageWithItsSoundAndFillsItsBar()
    {
        var gm = Play.StartGame();
        Host.Run("0.1");
        // One enemy gain shows enemyImage, plays its sound once and fills the bar to 1/30; the
        // image is hidden between 0.3 and 0.5 s later.
        gm.EnemyAreaPlus();
        Assert.True(gm.enemyImage.activeSelf);
        Assert.Equal(1, Played(gm, gm.enemyAreaSound));
        Assert.Equal(1f / 30f, gm.enemyBar.fill);
        Host.Run("0.3");
        Assert.True(gm.enemyImage.activeSelf);
        Host.Run("0.2");
        Assert.False(gm.enemyImage.activeSelf);
    }

    [Fact]
    public void AreaCountsStayWithinZeroAndThirty()
    {
        var gm = Play.StartGame();
        Host.Run("0.1");
        foreach (var (plus, minus, bar) in new (Action, Action, SimpleHealthBar)[] {
            (gm.FriendAreaPlus, gm.FriendAreaMinus, gm.friendBar), (gm.EnemyAreaPlus, gm.EnemyAreaMinus, gm.enemyBar) })
        {
            // 32 gains clamp at 30 (fill 1), so one loss gives 29/30; 32 losses clamp at 0, so one
            // gain gives 1/30, which shows the counts themselves were held at the limits.
            for (int i = 0; i < 32; i++) plus();
            Assert.Equal(1f, bar.fill);
            minus();
            Assert.Equal(29f / 30f, bar.fill);
            for (int i = 0; i < 32; i++) minus();
            Assert.Equal(0f, bar.fill);
            plus();
            Assert.Equal(1f / 30f, bar.fill);
        }
    }

    [Fact]
    public void FewerAreasLoseTheRoundAndTheNextRoundLoadsFourSecondsLater()
    {
        var gm = Play.StartGame(true);
        Host.Run("6.3");
        // 10 allied areas against 30 enemy ones: the enemy's thirtieth ends the round as a loss.
        for (int i = 0; i < 10; i++) gm.FriendAreaPlus();
        for (int i = 0; i < 30; i++) gm.EnemyAreaPlus();
        Host.Run("2.1");
        Assert.True(gm.enemyWinObject.activeSelf);
        Assert.Equal(1, Played(gm, gm.loseSound));
        Assert.Equal(1, GameManager.enemyWin);
        // The next round loads between 5.9 and 6.1 s after the last area: 2 s to the result, then
        // 4 s.
        Host.Run("3.8");
        Assert.Same(gm, Play.Manager);
        Host.Run("0.2");
        Assert.NotSame(gm, Play.Manager);
        Assert.Equal("ROUND 2", Text(Play.Manager.roundText));
    }

    [Fact]
    public void ATieGoesToTheEnemy()
    {
        var gm = Play.StartGame(true);
        Host.Run("6.3");
        // Both sides reach 30 in the same frames, and the tie counts as an enemy win.
        for (int i = 0; i < 30; i++) { gm.FriendAreaPlus(); gm.EnemyAreaPlus(); }
        Host.Run("2.1");
        Assert.True(gm.enemyWinObject.activeSelf);
        Assert.False(gm.friendWinObject.activeSelf);
        Assert.Equal(0, GameManager.friendWin);
    }

    [Fact]
    public void AfterThreeRoundsTheEndingShowsTheWinnersAndOpensTheRanking()
    {
        Play.StartGame(true);
        Assert.Equal("ROUND 2", Text(Round(true).roundText));
        Assert.Equal("ROUND 3", Text(Round(false).roundText));
        var gm = Round(true);
        // After the third round no new scene loads; the same manager shows the player team, ending
        // camera, castle and second ending music, and hides the enemies, player and normal UI.
        Assert.Same(gm, Play.Manager);
        Assert.True(gm.playerTeam.activeSelf && gm.endingCamera.activeSelf && gm.endingCastle.activeSelf && gm.endingBGM2.activeSelf);
        Assert.False(gm.enemyTeam.activeSelf || gm.player.activeSelf || gm.normalUI.activeSelf);
        Host.Run("12");
        // The good voice is heard two or three times in the first 12 s.
        Assert.InRange(Played(gm, gm.goodVoice), 2, 3);
        Assert.False(gm.rankingPanel.activeSelf);
        Host.Run("8.1");
        Assert.True(gm.rankingPanel.activeSelf);
        Assert.False(gm.playerTeam.activeSelf);
        // With no saved ranking and no scoring calls, the list holds one entry, a score of 0.
        Assert.Equal("1. 0\n", Text(gm.rankingObj));
    }

    [Fact]
    public void TheScoreEntersTheSavedRankingBestFirst()
    {
        PlayerPrefs.SetInt("Ranking0_0", 1000);
        PlayerPrefs.SetInt("Ranking0_1", 500);
        // The calls in the last round give 940, which slots between the saved 1000 and 500 and
        // moves 500 to third.
        var gm = ToRanking(g => { g.EnemyKill(); g.GetArea(); g.LostArea(); g.FriendAreaKill(); g.EnemyAreaKill(); g.RoundWin(); g.RoundLose(); });
        Assert.Equal("1. 1000\n2. 940\n3. 500\n", Text(gm.rankingObj));
        Assert.Equal(940, PlayerPrefs.GetInt("Ranking0_1"));
    }

    [Fact]
    public void TheCollectionShowsWhatWasCollectedAndLeadsToTheResults()
    {
        // IconA0 and IconB26 mark the first helmet and the last of the 27 shields as collected.
        PlayerPrefs.SetInt("IconA0", 1);
        PlayerPrefs.SetInt("IconB26", 1);
        var gm = ToRanking();
        Host.Run("0.1 Joystick1Button0");
        Host.Run("2.6");
        Assert.True(gm.iconPanel[0].activeSelf);
        Assert.Same(gm.helmetObjectsF[0], gm.iconImage1[0].sprite);
        Assert.Same(gm.defaultSprite, gm.iconImage1[1].sprite);
        // D_PAD = 1 moves to the next collection page and -1 moves back.
        Host.Run("0.1 D_PAD=1");
        Assert.True(gm.iconPanel[1].activeSelf && !gm.iconPanel[0].activeSelf);
        Assert.Same(gm.shieldObjectsF[26], gm.iconImage2[26].sprite);
        Host.Run("0.5 D_PAD=1");
        Assert.True(gm.iconPanel[2].activeSelf);
        Host.Run("0.3 D_PAD=-1");
        Assert.True(gm.iconPanel[1].activeSelf);
        Host.Run("0.5");
        Host.Run("0.1 Joystick1Button0");
        Host.Run("2.6");
        Assert.True(gm.gameOverText.activeSelf);
        Assert.DoesNotContain(gm.iconPanel, p => p.activeSelf);
        // With collections incomplete, Dom is saved as 0 when the results open.
        Assert.Equal(0, PlayerPrefs.GetInt("Dom"));
    }

    [Fact]
    public void DomIsOneOnlyWithEveryCollectionCompleteAndNoEndingSeen()
    {
        foreach (var (end, dom) in new[] { (0, 1), (1, 0) })
        {
            Play.Reset();
            // Every helmet, shield and weapon icon is set: 41, 27 and 49 of them.
            foreach (var (kind, count) in new[] { ("A", 41), ("B", 27), ("C", 49) })
                for (int i = 0; i < count; i++) PlayerPrefs.SetInt("Icon" + kind + i, 1);
            // With every icon set, Dom follows End: 0 gives 1 and 1 gives 0.
            PlayerPrefs.SetInt("End", end);
            ToRanking();
            ToResults();
            Assert.Equal(dom, PlayerPrefs.GetInt("Dom"));
        }
    }

    [Fact]
    public void TheResultsQuit()
    {
        var gm = ToRanking();
        ToResults();
        Host.Run("0.1 Joystick1Button3");
        // Button3 selects quit at once, and the application quits within 2 s.
        Assert.True(gm.quitText.GetComponent<Animator>().parameters["Select"] is true);
        Host.Run("2");
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void TheResultsGoBackToTheTitleWhereANewGameStartsAtRoundOne()
    {
        ToRanking();
        ToResults();
        Host.Run("0.1 Joystick1Button2");
        Host.Run("2");
        // Button2 returns to Title within 2 s, and a new game shows ROUND 1 with no win markers,
        // so the win counts were reset.
        Assert.Equal("Title", SceneManager.activeScene);
        var gm = Play.StartGame();
        Host.Run("6.3");
        Assert.Equal("ROUND 1", Text(gm.roundText));
        Assert.DoesNotContain(gm.winImage.Concat(gm.enemyWinImage), o => o.activeSelf);
    }

    /// <summary>
    /// Every (kind, index) whose Icon pref is 1, over the same 41, 27 and 49 icons.
    /// </summary>
    static List<(string kind, int index)> Collected() =>
        new[] { ("A", 41), ("B", 27), ("C", 49) }.SelectMany(k => Enumerable.Range(0, k.Item2).Select(i => (k.Item1, i)))
            .Where(k => PlayerPrefs.GetInt("Icon" + k.Item1 + k.i) == 1).ToList();

    [Fact]
    public void ItemsAreEquippedShownSavedAndRated()
    {
        var gm = Play.StartGame();
        Host.Run("0.1");
        var equipped = new Dictionary<string, int>();
        while (equipped.Count < 3)
        {
            var before = Collected();
            gm.GetItem();
            // Each GetItem must add exactly one new icon; the loop stops once a helmet, shield and
            // weapon are equipped, keeping the last index of each kind.
            var (kind, index) = Assert.Single(Collected().Except(before));
            equipped[kind] = index;
        }
        Host.Run("0.02");
        int helmet = equipped["A"], shield = equipped["B"], weapon = equipped["C"];
        // The fourth helmet part uses the left-facing sprite again.
        Assert.Equal(new[] { gm.helmetObjectsF[helmet], gm.helmetObjectsB[helmet], gm.helmetObjectsL[helmet], gm.helmetObjectsL[helmet] }, gm.helmetParts.Select(p => p.sprite));
        Assert.DoesNotContain(gm.hair, o => o.activeSelf);
        Assert.Equal(new[] { gm.shieldObjectsF[shield], gm.shieldObjectsB[shield] }, gm.shieldParts.Take(2).Select(p => p.sprite));
        Assert.All(gm.weaponParts, p => Assert.Same(gm.weaponObjectsF[weapon], p.sprite));
        // Weapon status is 0.1 per index and shield 0.01 per index; helmet 20, for example, must
        // rate between 0.8 and 1.175.
        Assert.Equal(0.1f * weapon, gm.WeaponStatus());
        Assert.Equal(0.01f * shield, gm.ShieldStatus());
        Assert.InRange(gm.HelmetStatus(), Mathf.Lerp(0.9f, 0.7f, helmet / 40f), Mathf.Lerp(1.05f, 1.3f, helmet / 40f));
        Assert.True(Played(gm, gm.getItemSound) >= 3);

        // A dropped box appears at the given point and is removed between 9.9 and 10.1 s later.
        gm.TresureDrop(new Vector3(5, 0, 5));
        Assert.Equal(new Vector3(5, 0, 5), GameObject.Find("TreasureBox(Clone)").transform.position);
        Host.Run("9.9");
        Assert.NotNull(GameObject.Find("TreasureBox(Clone)"));
        Host.Run("0.2");
        Assert.Null(GameObject.Find("TreasureBox(Clone)"));
    }
}
