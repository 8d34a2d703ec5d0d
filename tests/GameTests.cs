/*
 * Tests of the game's result screen, roulette and ad flow, all run against one shared scene. The
 * static constructor loads the scene once and counts every start of the Back state. The instance
 * constructor resets the shared statics and returns to Back before each test. Each test plays a
 * match with Scene.PlayMatch, advances time with PlayerLoop.Run, and inspects UI objects found by
 * slash-separated paths under the "UI" root. Most tests end by pressing Continue.
 */
using System.Linq;
using HyperCasual;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One scene for the whole run, as in one Unity play session; the tests run in sequence and each
// leaves the game at the title.
public class GameTests
{
    /// <summary>
    /// Counts OnStart of StateManager.Back since the scene loaded. Tests compare it before and
    /// after an action and expect exactly one more, so only the difference matters.
    /// </summary>
    private static int backToTitle;

    static GameTests()
    {
        Scene.Load();
        // The subscription is made once, in the static constructor. Subscribing per test instance
        // would add a handler for every test, and each return to the title would then be counted
        // several times.
        StateManager.Back.OnStart.Subscribe(_ => backToTitle++);
    }

    public GameTests()
    {
        // Tests change these statics (click type, channel, ad readiness, kill camera), so every
        // test restores the same baseline first.
        ClickObject.type = ClickObject.Type.Normal;
        ClickObject.ChannelName = ClickObject.AndroidChannelName.Other;
        AdSdk.VideoReady = true;
        AdSdk.NativeReady = AdSdk.BannerShowing = AdSdk.NativeShowing = false;
        SettingManager.Instance.EnableKillCameraResult = false;
        // Cleared so that Contains checks on the recorded ad calls only see calls made during the
        // current test.
        AdSdk.Calls.Clear();
        // A failed test may have left the game elsewhere.
        StateManager.Instance.ShiftTo(StateManager.Back);
    }

    /// <summary>
    /// Walks each segment from the "UI" root; for example, "ResultUI/Top/OrderList" goes UI →
    /// ResultUI → Top → OrderList. Transform.Find returns null for a missing segment, so the next
    /// step throws instead of returning a wrong object.
    /// </summary>
    private static Transform Find(string path) => path.Split('/').Aggregate(GameObject.Find("UI").transform, (parent, name) => parent.Find(name));
    /// <summary>
    /// Uses activeSelf, so a child counts as shown even when a parent is inactive.
    /// </summary>
    private static bool Shown(string path) => Find(path).gameObject.activeSelf;
    private static string TextOf(string path) => Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Rows are children of OrderList by index, and row 0 holds first place.
    /// </summary>
    private static Transform Row(int index) => Find("ResultUI/Top/OrderList").GetChild(index);
    private static string Cell(int row, string name) => Row(row).Find(name).GetComponent<Text>().text;

    // The first star still in flight, if any.
    private static Transform Star() => Find("ResultUI/Star");

    /// <summary>
    /// Runs two seconds after the click so the transition to the title can finish before the next
    /// checks.
    /// </summary>
    private static void Continue()
    {
        Scene.ContinueButton.onClick.Invoke();
        PlayerLoop.Run(2);
    }

    /// <summary>
    /// Places the player third, then waits 3.5 s until the roulette button is visible (see the
    /// normal-result test) before pressing it.
    /// </summary>
    private static void OpenRoulette()
    {
        Scene.PlayMatch(3);
        PlayerLoop.Run(3.5f);
        Scene.RouletteButton.onClick.Invoke();
        PlayerLoop.Run(1);
    }

    [Fact]
    public void StartSignsIntoAchievementsAndLogsIn()
    {
        // No action is taken here: sign-in and the stored UserId must already exist from the scene
        // load.
        Assert.True(Social.localUser.authenticated);
        Assert.NotEmpty(PlayerPrefs.GetString("UserId"));
    }

    [Fact]
    public void NormalResultFillsRowsBottomUpDropsExtraPlayersAndShowsThePlayersMatch()
    {
        var ranking = Scene.PlayMatch(4);
        // A name added after the result is built must not grow the list past its eight rows.
        ScoreManager.Instance.AddPlayerName(Scene.Balls[1]);

        Assert.Equal(8, Find("ResultUI/Top/OrderList").childCount);
        for (int i = 0; i < 8; i++)
        {
            // Only the top three rows carry a sprite: row 0 gets "ranking1" and row 3 gets none.
            Assert.Equal(i < 3 ? "ranking" + (i + 1) : null, Row(i).GetComponent<Image>().sprite?.name);
            Assert.Equal(ranking[i].PlayerName, Cell(i, "Name"));
            // The Exp column holds CalcExp(kills, place), with place i + 1.
            Assert.Equal(ScoreManager.CalcExp(ranking[i].killCount, i + 1).ToString(), Cell(i, "Exp"));
            // PlayMatch(4) places the player fourth, so only row 3 is marked.
            Assert.Equal(i == 3, Row(i).Find("PlayerMark").gameObject.activeSelf);
            // Rows 4–7 must share row 3's Order colour. Rows 0–3 compare with themselves, so they
            // always pass.
            Assert.Equal(Row(System.Math.Min(i, 3)).Find("Order").GetComponent<Text>().color, Row(i).Find("Order").GetComponent<Text>().color);
        }
        Assert.Equal("header_placed", Find("ResultUI/Top/HeaderText").GetComponent<Image>().sprite.name);
        Assert.Equal("header_under4", Find("ResultUI/Top/HeaderBase").GetComponent<Image>().sprite.name);
        Assert.Equal("经验", TextOf("ResultUI/Top/ExpLabel"));
        Assert.Equal($"+{ScoreManager.CalcExp(Scene.Player.killCount, 4)}", TextOf("ResultUI/Exp"));
        Assert.Equal($"击杀 : {Scene.Player.killCount}", TextOf("ResultUI/Under2/Kills"));
        Assert.Equal($"击杀者: {ranking[0].PlayerName}", TextOf("ResultUI/Under2/Killer"));
        Assert.True(AdSdk.BannerShowing);

        // The buttons appear only after 3.5 s. Because a video is ready, the no-ads button stays
        // hidden.
        PlayerLoop.Run(3.5f);
        Assert.True(Scene.RouletteButton.gameObject.activeSelf && Scene.ContinueButton.gameObject.activeSelf);
        Assert.False(Scene.NoAdsContinueButton.gameObject.activeSelf);
        Continue();
    }

    [Fact]
    public void OtherLayoutFillsRowsFromTheInGameRankingWithTotalKills()
    {
        // AppNavi switches the Exp column to each player's KillCountSum, labelled "击杀". The player
        // placed second is marked on row 1.
        ClickObject.type = ClickObject.Type.AppNavi;
        var ranking = Scene.PlayMatch(2);

        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(ranking[i].PlayerName, Cell(i, "Name"));
            Assert.Equal(ranking[i].KillCountSum.ToString(), Cell(i, "Exp"));
        }
        Assert.True(Row(1).Find("PlayerMark").gameObject.activeSelf);
        Assert.Equal("击杀", TextOf("ResultUI/Top/ExpLabel"));
        Assert.Contains("interstitial shown", AdSdk.Calls);
        Continue();
    }

    [Fact]
    public void KillCameraResultShowsTheUnder2PanelAndStarsFromTheExpText()
    {
        // With the kill-camera result, only the Under2 panel shows, and the first star is still
        // near x -300 to -280 after 0.6 s.
        SettingManager.Instance.EnableKillCameraResult = true;
        Scene.PlayMatch(2);

        Assert.True(Shown("ResultUI/Under2"));
        Assert.False(Shown("ResultUI/Top"));
        PlayerLoop.Run(0.6f);
        Assert.InRange(Star().localPosition.x, -300, -280);
        Continue();
    }

    [Fact]
    public void StarsFlyFromThePlayersRowAndTheFirstToLandUpdatesTheGauge()
    {
        Scene.PlayMatch(1);
        var gauge = Find("RankGauge/Gauge").GetComponent<Image>();
        float before = gauge.fillAmount;

        // At 0.9 s the star is mid-flight between x 0 and 150, and the gauge has not moved yet.
        PlayerLoop.Run(0.9f);
        Assert.InRange(Star().localPosition.x, 0, 150);
        Assert.Equal(before, gauge.fillAmount);

        PlayerLoop.Run(0.5f);
        int exp = ScoreManager.Instance.Exp;
        // Once the first star lands, the gauge shows the progress within the current hundred; for
        // example, Exp 250 gives 0.5.
        Assert.Equal(exp % 100 / 100f, gauge.fillAmount);
        PlayerLoop.Run(1);
        // Two and a half seconds after the match, no star remains.
        Assert.Null(Star());
        Continue();
    }

    [Fact]
    public void ContinueHidesAdsGoesToTheTitleAndResetsTheResult()
    {
        ClickObject.ChannelName = ClickObject.AndroidChannelName.Oppo;
        AdSdk.NativeReady = true;
        Scene.PlayMatch(5);
        PlayerLoop.Run(3.5f);
        int back = backToTitle;

        // Continue must hide the native ad, show an interstitial, return to the title once, hide
        // the result and empty every name cell.
        Continue();
        Assert.False(AdSdk.NativeShowing);
        Assert.Contains("interstitial shown", AdSdk.Calls);
        Assert.Equal(back + 1, backToTitle);
        Assert.False(Shown("ResultUI"));
        Assert.All(Enumerable.Range(0, 8), i => Assert.Empty(Cell(i, "Name")));
        Assert.False(Scene.RouletteButton.gameObject.activeSelf || Scene.ContinueButton.gameObject.activeSelf);

        // A second match refills the cleared rows, down to the last one.
        var ranking = Scene.PlayMatch(5);
        Assert.Equal(ranking[7].PlayerName, Cell(7, "Name"));
        Continue();
    }

    [Fact]
    public void DoubleExpShowsTheRewardedVideoThenTheRoulette()
    {
        OpenRoulette();

        Assert.Contains("video shown", AdSdk.Calls);
        Assert.True(Shown("RouletteUI"));
        Assert.False(Shown("ResultUI"));
        Scene.SpinButton.onClick.Invoke();
        // Eleven seconds covers the spin and the return to the title, so the next test starts
        // clean.
        PlayerLoop.Run(11);
    }

    [Fact]
    public void WheelHasAWedgeAndADividerForEachReward()
    {
        var wheel = Find("RouletteUI/Wheel");
        // The first three children are wedges and the last three are dividers, one of each per
        // reward.
        Assert.Equal(6, wheel.childCount);
        float start = 0;
        for (int i = 0; i < 3; i++)
        {
            var wedge = wheel.GetChild(i).Find("Base");
            // The angle runs backwards from the cumulative probability of earlier rewards. With
            // probabilities 0.5, 0.3 and 0.2, start is 0, 0.5 and 0.8, giving angles 0, 180 and
            // 72. The 720 keeps the operand non-negative before the modulo.
            float angle = (720 - start * 360) % 360;
            Assert.Equal(Scene.Rewards[i].probability, wedge.GetComponent<Image>().fillAmount);
            Assert.Equal(angle, wedge.localRotation.eulerAngles.z, 3);
            Assert.Equal(angle, wheel.GetChild(3 + i).localRotation.eulerAngles.z, 3);
            start += Scene.Rewards[i].probability;
        }
    }

    [Fact]
    public void SpinStopsInsideTheRewardsWedgeAppliesItAndGoesBackToTheTitle()
    {
        OpenRoulette();
        int life = PlayerPrefs.GetInt("Life");
        int exp = ScoreManager.Instance.Exp;
        int matchExp = ScoreManager.Instance.currentExp;
        int back = backToTitle;

        // A second press during the spin must still yield exactly one reward and one return to the
        // title.
        Scene.SpinButton.onClick.Invoke();
        PlayerLoop.Run(0.2f);
        Scene.SpinButton.onClick.Invoke();
        PlayerLoop.Run(8.6f);
        // The reward is identified from the displayed name, which is subText and text joined by a
        // space.
        var reward = Scene.Rewards.Single(r => r.subText + " " + r.text == TextOf("RouletteUI/RewardView/Name"));
        // The wheel must stop inside that reward's wedge, in degrees.
        Assert.InRange(Find("RouletteUI/Wheel").localRotation.eulerAngles.z,
            reward.accumulationProb * 360, (reward.accumulationProb + reward.probability) * 360);
        if (reward.text == "Life")
        {
            Assert.Equal(life + 1, PlayerPrefs.GetInt("Life"));
            Assert.Equal(life + 1, Scene.Player.LifeCount);
            Assert.Equal(exp, ScoreManager.Instance.Exp);
        }
        else
        {
            // The multiplier follows the first character; for example, "x3" gives 3. The match exp
            // already counted once, so Exp grows by matchExp × 2.
            Assert.Equal(exp + matchExp * (int.Parse(reward.subText.Substring(1)) - 1), ScoreManager.Instance.Exp);
            // Rank is Exp / 100 + 1; for example, 250 gives Rank 3.
            Assert.Equal($"Rank {ScoreManager.Instance.Exp / 100 + 1}", TextOf("RankGauge/Rank"));
            Assert.Equal(life, PlayerPrefs.GetInt("Life"));
        }

        PlayerLoop.Run(2.1f);
        Assert.Equal(back + 1, backToTitle);
        Assert.False(Shown("RouletteUI"));
    }

    [Fact]
    public void ResultBanksThePlayersLives()
    {
        // The result moves the player's three lives into the "Life" pref and sets the player's
        // count to zero.
        Scene.Player.LifeCount = 3;
        Scene.PlayMatch(4);

        Assert.Equal(3, PlayerPrefs.GetInt("Life"));
        Assert.Equal(0, Scene.Player.LifeCount);
        Continue();
    }

    [Fact]
    public void OppoResultShowsTheNativeAdAndTheOrderListRowByRow()
    {
        ClickObject.ChannelName = ClickObject.AndroidChannelName.Oppo;
        AdSdk.NativeReady = true;
        Scene.PlayMatch(3);

        Assert.True(AdSdk.NativeShowing && !AdSdk.BannerShowing);
        // Rows appear over time: only row 0 shows at first, and all eight show after 0.5 s.
        Scene.Result.ShowOrderByTime();
        Assert.Equal(new[] { true, false }, new[] { Row(0).gameObject.activeSelf, Row(1).gameObject.activeSelf });
        PlayerLoop.Run(0.5f);
        Assert.All(Enumerable.Range(0, 8), i => Assert.True(Row(i).gameObject.activeSelf));
        // Places 1–3 use header sprites, so NumToOrderSprite(3) returns null.
        Assert.Null(Scene.Result.NumToOrderSprite(3));
        Assert.Equal("place5", Scene.Result.NumToOrderSprite(5).name);

        Scene.Result.ClickNativeAd();
        Assert.Contains("native clicked", AdSdk.Calls);
        Continue();
    }

    [Fact]
    public void FirstPlaceGetsTheLargeHeader()
    {
        Scene.PlayMatch(1);

        var header = (RectTransform)Find("ResultUI/Top/HeaderText");
        Assert.Equal("header_first", header.GetComponent<Image>().sprite.name);
        // The first-place header also gets a larger size of 276 × 171.
        Assert.Equal(new Vector2(276, 171), header.sizeDelta);
        Continue();
    }

    [Fact]
    public void OppoShowsTheBannerWhenTheNativeAdCannotShow()
    {
        // NativeReady stays false from the constructor, so Oppo falls back to the banner.
        ClickObject.ChannelName = ClickObject.AndroidChannelName.Oppo;
        Scene.PlayMatch(3);

        Assert.True(AdSdk.BannerShowing);
        Assert.False(AdSdk.NativeShowing);
        Continue();
    }

    [Fact]
    public void ExpGrowsWithKillsAndPlaceAndTheRouletteMultipliesTheMatchExp()
    {
        Assert.True(ScoreManager.CalcExp(2, 3) > ScoreManager.CalcExp(1, 3));
        Assert.True(ScoreManager.CalcExp(1, 2) > ScoreManager.CalcExp(1, 3));

        var score = ScoreManager.Instance;
        // With currentExp 40, AddExtExp(2) doubles it to 80 and adds only the extra 40 to Exp.
        score.currentExp = 40;
        int total = score.Exp;
        score.AddExtExp(2);
        Assert.Equal(80, score.currentExp);
        Assert.Equal(total + 40, score.Exp);
    }

    [Fact]
    public void WithoutAVideoOnlyTheNoAdsContinueButtonShows()
    {
        // Without a video, the roulette and continue buttons are hidden, and the no-ads button
        // leads back to the title.
        AdSdk.VideoReady = false;
        Scene.PlayMatch(3);
        PlayerLoop.Run(3.5f);

        Assert.True(Scene.NoAdsContinueButton.gameObject.activeSelf);
        Assert.False(Scene.RouletteButton.gameObject.activeSelf || Scene.ContinueButton.gameObject.activeSelf);
        Scene.NoAdsContinueButton.onClick.Invoke();
        PlayerLoop.Run(2);
    }
}
