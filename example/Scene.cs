// The scene a Unity scene file would hold, built as the engine loads it: objects, components and their
// serialized fields, prefabs under an inactive holder, blank placeholder sprites and wired buttons.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Load must run first: until it has, every field here is null, and PlayMatch needs Balls, Player
/// and the managers that Load makes.
/// </summary>
public static class Scene
{
    public static ResultUI Result;
    public static BallHolderController Player;
    public static BallHolderController[] Balls;
    public static RouletteUI.RewardData[] Rewards;
    public static Button RouletteButton, ContinueButton, NoAdsContinueButton, SpinButton;

    // The player loop's start-up, the scene, then the first frame, where every script starts.
    public static void Load()
    {
        // Runs the static methods marked RuntimeInitializeOnLoadMethod before any object exists,
        // as the engine does before the first scene loads.
        PlayerLoop.Initialize();

        // The three managers are found through SingletonMonoBehaviour's FindObjectOfType, which
        // skips inactive objects, so they sit on an active root.
        var managers = Make("Managers", null);
        managers.AddComponent<StateManager>();
        managers.AddComponent<GameRuleController>();
        var score = managers.AddComponent<ScoreManager>();

        var balls = Make("Balls", null).transform;
        // There are eight balls, GameRuleController's default count. ScoreManager numbers places
        // down from that count, so with any other number of balls the winner would not get place
        // 1. Rank cycles 0 to 3 (Ada, index 4, gets 0), which matches the four rank sprites a row
        // indexes.
        Balls = new[] { "You", "Kai", "Mei", "Leo", "Ada", "Bo", "Cy", "Dee" }.Select((name, i) =>
        {
            var ball = Add<BallHolderController>(name, balls);
            ball.PlayerName = name;
            ball.Rank = i % 4;
            return ball;
        }).ToArray();
        Player = Balls[0];
        Serialize(score, "player", Player);

        // The holder is inactive, so its children run no Start, are skipped by FindObjectOfType
        // and print nothing; copies made from them are active once put under an active parent.
        var prefabs = Make("Prefabs", null, false).transform;
        var row = Add<Order>("Order", prefabs);
        row.gameObject.AddComponent<Image>();
        Serialize(row, "orderText", Add<Text>("Order", row.transform), "nameText", Add<Text>("Name", row.transform));
        var rowExp = Add<Text>("Exp", row.transform);
        // StarPos adds this offset to the row's own position, so a row at (0, -60, 0) starts its
        // stars at (150, -60, 0).
        rowExp.transform.localPosition = new Vector3(150, 0, 0);
        Serialize(row, "expText", rowExp,
            "rankIcon", Add<Image>("Rank", row.transform), "rankSprites", Sprites("rank", 0, 4),
            "playerMark", Picture("PlayerMark", row.transform, "player_mark").gameObject);
        var star = Add<StarAnimation>("Star", prefabs);
        star.gameObject.AddComponent<Image>().sprite = Blank("star");
        var part = Add<RoulettePart>("Part", prefabs);
        var partBase = Add<Image>("Base", part.transform);
        Serialize(part, "Base", partBase, "message", Add<Text>("Message", partBase.transform),
            "icon", Add<Image>("Icon", partBase.transform), "subText", Add<Text>("SubText", partBase.transform));
        var divider = Picture("Divider", prefabs, "divider");

        var ui = Make("UI", null).transform;
        // This one ClickObject is handed to both ResultUI and RouletteUI as cs, so their ad calls
        // go through the same object.
        var click = ui.gameObject.AddComponent<ClickObject>();
        Add<InGameUI>("IngameUI", ui);

        Result = Add<ResultUI>("ResultUI", ui);
        var result = Result.transform;
        Picture("Panel", result, "panel");
        var top = Make("Top", result);
        var orderList = Make("OrderList", top.transform).transform;
        orderList.localPosition = new Vector3(0, 300, 0);
        var expText = Add<Text>("Exp", result);
        expText.transform.localPosition = new Vector3(-300, -200, 0);
        var under2 = Picture("Under2", result, "killcam_panel").transform;
        RouletteButton = Press("RouletteButton", result, Result.OnClickDoubleExpButton);
        ContinueButton = Press("ContinueButton", result, Result.OnClickContinueButton);
        NoAdsContinueButton = Press("NoAdsContinueButton", result, Result.OnClickContinueButton);
        // The names must match ResultUI's fields exactly as spelled there, or Serialize throws.
        // Only the second header sprite has a size, 200 by 90, which SetNativeSize would copy; the
        // blank ones give zero. orderSprite holds five sprites, place4 to place8.
        Serialize(Result, "player", Player, "UIforTop", top, "UIforUnder2", under2.gameObject,
            "orderListBase", orderList, "orderItemPrefab", row,
            "OrderHeaderBase", Add<Image>("HeaderBase", top.transform), "OrderHeaderText", Add<Image>("HeaderText", top.transform),
            "ExpText", expText, "KillCount", Add<Text>("Kills", under2), "PlayerKillerName", Add<Text>("Killer", under2),
            "HeaderImageTop3", Blank("header_top3"), "HeaderImageUnder4", Blank("header_under4"),
            "OrderHeaderSprite", new[] { Blank("header_first"), new Sprite { name = "header_placed", size = new Vector2(200, 90) } },
            "ExpStarPrefab", star, "RewardRouletteButton", RouletteButton, "ContinueButton", ContinueButton,
            "NoAdsContinueButton", NoAdsContinueButton, "SuccessHeaderObj", Picture("Success", result, "success").gameObject,
            "RouletteButotnIcon", Picture("Icon", RouletteButton.transform, "roulette_icon").transform,
            "orderSprite", Sprites("place", 4, 5),
            "orderColor", new[] { new Color(1, 0.8f, 0), new Color(0.75f, 0.75f, 0.75f), new Color(0.8f, 0.5f, 0.2f), new Color(1, 1, 1) },
            "ranking", Sprites("ranking", 1, 3), "cs", click,
            "socreExp", Add<Text>("ExpLabel", top.transform), "VideoOPPOBtn", Picture("VideoOPPO", result, "video_oppo").gameObject);

        var roulette = Add<RouletteUI>("RouletteUI", ui);
        var rewardView = Make("RewardView", roulette.transform).transform;
        // Press with null adds no listener, so this button reaches RouletteUI only as
        // StartSpinButton.
        SpinButton = Press("SpinButton", roulette.transform, null);
        // The probabilities add up to 1: 0.3 + 0.5 + 0.2.
        Rewards = new[]
        {
            Reward(0.3f, "Life", "+1", roulette.RewardOfAddLife, part),
            Reward(0.5f, "Exp", "x2", () => roulette.RewardOfAddExp(2), part),
            Reward(0.2f, "Exp", "x3", () => roulette.RewardOfAddExp(3), part),
        };
        Serialize(roulette, "player", Player, "StartSpinButton", SpinButton, "EndButton", Press("EndButton", roulette.transform, null),
            "rouletteRotaterBase", Make("Wheel", roulette.transform).transform, "roulettePartitionPrefab", divider,
            "RewardViewBase", rewardView, "RewardViewLight", Picture("Light", rewardView, "light").transform,
            "RewardViewIcon", Add<Image>("Icon", rewardView), "RewardViewName", Add<Text>("Name", rewardView),
            "rewards", Rewards, "cs", click);

        // expPerRank keeps its 100, so an exp total of 163 shows Rank 2 (163 / 100 + 1) with the
        // gauge 0.63 full.
        var gauge = Add<RankGauge>("RankGauge", ui);
        gauge.transform.localPosition = new Vector3(0, 600, 0);
        Serialize(gauge, "rankText", Add<Text>("Rank", gauge.transform), "gauge", Picture("Gauge", gauge.transform, "gauge"));

        // This first frame runs Start on every active script, which subscribes InGameUI to
        // ScoreManager's leavers; a match played before it would leave InGameUI's list short.
        PlayerLoop.Step();
    }

    // The ball game's part: kills, the player's killer, and each player handed to ScoreManager as it
    // leaves, the winner last. Returns the ranking, first place first.
    public static List<BallHolderController> PlayMatch(int playerPlace)
    {
        // The seven others keep array order, and the player is put in at its place; playerPlace
        // must be 1 to 8, or Insert throws.
        var ranking = Balls.Skip(1).ToList();
        ranking.Insert(playerPlace - 1, Player);
        for (int i = 0; i < ranking.Count; i++)
        {
            // Kills fall with place: first gets 8 / 2 = 4, third 6 / 2 = 3, eighth 1 / 2 = 0.
            // KillCountSum keeps adding over matches.
            ranking[i].killCount = (ranking.Count - i) / 2;
            ranking[i].KillCountSum += ranking[i].killCount;
        }
        Player.lastBlowPlayer = playerPlace == 1 ? null : ranking[0];
        // Last place leaves first, and ScoreManager gives the k-th call place 8 - (k - 1). So the
        // winner, called last, gets place 1 and starts the result. A player in third place is the
        // sixth call, place 3, and earns CalcExp(3, 3) = 30 + 100 / 3 = 63. ScoreManager's count
        // resets only when the Back state starts.
        for (int i = ranking.Count - 1; i >= 0; i--)
        {
            ScoreManager.Instance.AddPlayerName(ranking[i]);
            PlayerLoop.Run(0.1f);
        }
        return ranking;
    }

    private static GameObject Make(string name, Transform parent, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(active);
        return gameObject;
    }

    private static T Add<T>(string name, Transform parent) where T : Component, new() => Make(name, parent).AddComponent<T>();

    /// <summary>
    /// A blank sprite carries only its name, which the screen prints in brackets, and a zero size.
    /// </summary>
    private static Sprite Blank(string name) => new Sprite { name = name };

    /// <summary>
    /// Gives names from name + first through name + (first + count - 1): Sprites("rank", 0, 4)
    /// gives rank0 to rank3.
    /// </summary>
    private static Sprite[] Sprites(string name, int first, int count) =>
        Enumerable.Range(first, count).Select(i => Blank(name + i)).ToArray();

    private static Image Picture(string name, Transform parent, string sprite)
    {
        var image = Add<Image>(name, parent);
        image.sprite = Blank(sprite);
        return image;
    }

    private static Button Press(string name, Transform parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>().sprite = Blank(name);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    private static RouletteUI.RewardData Reward(float probability, string text, string subText, UnityAction action, RoulettePart prefab)
    {
        var reward = new RouletteUI.RewardData
        {
            probability = probability, text = text, subText = subText, icon = Blank(text), PartBasePrefab = prefab, action = new UnityEvent(),
        };
        reward.action.AddListener(action);
        return reward;
    }

    // Sets serialized fields by name, as the engine fills them from the scene file.
    private static void Serialize(Object target, params object[] fields)
    {
        // Reads pairs of a name and a value. Public and non-public instance fields are found, but
        // a base class's private field is not. A name that is not found gives null, and SetValue
        // then throws; an odd count throws on the missing value.
        for (int i = 0; i < fields.Length; i += 2)
        {
            target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
    }
}
