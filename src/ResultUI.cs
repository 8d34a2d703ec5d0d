/*
 * Drives the end-of-round results screen and its buttons. Start builds one ranking row per player,
 * then subscribes to the Result state's start, end and update streams and to ScoreManager's
 * name-added event. Ranks are written bottom-up through the shared confirmedTopOrder counter: for
 * the Normal type as each player is reported, for other types all at once from the in-game ranking
 * list when the screen opens. Opening picks the header, starts the staggered button and exp-star
 * coroutines and makes the ad calls, while the end stream hides everything and resets the rows and
 * counter. The static gameover flag makes Update save and zero the player's life count once per
 * raise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HyperCasual;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using System;
using System.Linq;

public class ResultUI : MonoBehaviour
{
    [SerializeField]
    private BallHolderController player;

    [SerializeField]
    private GameObject UIforTop;

    [SerializeField]
    private GameObject UIforUnder2;

    [SerializeField]
    private Transform orderListBase;

    [SerializeField]
    private Order orderItemPrefab;

    [SerializeField]
    private Image OrderHeaderBase;

    [SerializeField]
    private Image OrderHeaderText;

    [SerializeField]
    private Text ExpText;//獲得経験.

    [SerializeField]
    private Text KillCount;

    [SerializeField]
    private Text PlayerKillerName;

    [SerializeField]
    private Sprite HeaderImageTop3;

    [SerializeField]
    private Sprite HeaderImageUnder4;

    [SerializeField]
    private Sprite[] OrderHeaderSprite = new Sprite[2];

    [SerializeField]
    private StarAnimation ExpStarPrefab;

    [SerializeField]
    private Button RewardRouletteButton;

    [SerializeField]
    private Button ContinueButton;

    [SerializeField]
    private Button NoAdsContinueButton;

    [SerializeField]
    private GameObject SuccessHeaderObj;

    [SerializeField]
    private Transform RouletteButotnIcon;

    [SerializeField]
    private Sprite[] orderSprite = new Sprite[6];

    [SerializeField]
    private Color[] orderColor;

    /// <summary>
    /// Row of the local player, set when that player's rank is written; CollectingStarsAnimation
    /// reads it for the star start point outside kill-camera mode.
    /// </summary>
    private Order playersElement;

    /// <summary>
    /// Index of the row most recently filled; reset to PlayerNum in Start and whenever the Result
    /// state ends.
    /// </summary>
    private int confirmedTopOrder;

    /// <summary>
    /// Also raised by RouletteUI when its wheel closes. It starts true, so the first Update saves
    /// and clears the life count too.
    /// </summary>
    public static bool gameover = true;

    /// <summary>
    /// Set when the double-exp button hands off to the roulette and cleared when the Result state
    /// ends.
    /// </summary>
    private bool watchReward;

    private List<Order> orders = new List<Order>();

    /// <summary>
    /// True only when the kill-camera setting is on and the player finished second or lower; it
    /// picks the panel layout and the star start point.
    /// </summary>
    private bool isKillCamMode => SettingManager.Instance.EnableKillCameraResult && (ScoreManager.Instance.playerOrder >= 2);

    //実験配置.
    public Sprite[] ranking = new Sprite[3];
    public ClickObject cs;

    private void OnEnable()
    {
    }
    
    private void OnDisable()
    {
    }

    static int Index = 0;
    public Text socreExp;
    public GameObject VideoOPPOBtn;

    // Use this for initialization
    void Start()
    {
        // One row per player. The first three take the ranking sprites, and every row from the
        // fourth on shares orderColor[3], so orderColor needs min(PlayerNum, 4) entries.
        for (int i = 0; i < GameRuleController.Instance.PlayerNum; i++)
        {
            var item = Instantiate(orderItemPrefab, orderListBase);
            orders.Add(item);

            if (i < 3)
            {
                item.GetComponent<Image>().sprite = ranking[i];
            }

            item.SetOrder(i + 1, orderColor[Mathf.Min(i, 3)]);
        }

        // Hidden until the Result state starts.
        gameObject.SetActive(false);

        // Ranks fill from the bottom up: this counter starts one past the last row and
        // SetConfirmedOrderData decrements it before each write.
        confirmedTopOrder = GameRuleController.Instance.PlayerNum;


        // Kept hidden until ShowButtonAnimation reveals them one by one.
        RewardRouletteButton.gameObject.SetActive(false);
        ContinueButton.gameObject.SetActive(false);
        NoAdsContinueButton.gameObject.SetActive(false);

        // Builds the screen one Update frame after the Result state starts.
        StateManager.Result.OnStart.DelayFrame(1, FrameCountType.Update).Subscribe(_ =>
        {
            //通常画面の場合.
            transform.parent.GetComponent<ClickObject>().IsVideo();
            

            // Puts the in-game UI's TimeCutDown back to 90 each time results show.
            GameObject.Find("UI").transform.Find("IngameUI").GetComponent<InGameUI>().TimeCutDown = 90;

            if (ClickObject.type== ClickObject.Type.Normal)
            {
                // For the Normal type, kill-camera mode swaps the top panel for the alternate one.
                var killCam = isKillCamMode;
                UIforTop.SetActive(killCam == false);
                UIforUnder2.SetActive(killCam == true);
                socreExp.text = "经验";
            }
            else
            {
                //アプリなびの時.
                socreExp.text = "击杀";
                UIforTop.SetActive(true);
                UIforUnder2.SetActive(false);
            }


            SetHeaderImage();
            gameObject.SetActive(true);
            // The first child stays off while results show and is turned back on when the state
            // ends.
            gameObject.transform.GetChild(0).gameObject.SetActive(false);

            // Both coroutines run side by side: stars launch at 0.6 s, and buttons appear at 1 s,
            // 2.7 s and 3.3 s.
            StartCoroutine(ShowButtonAnimation());

            StartCoroutine(CollectingStarsAnimation());

            ExpText.text = $"+{ScoreManager.Instance.currentExp}";

            //通常手順.
            if (ClickObject.type == ClickObject.Type.Normal)
            {
                KillCount.text = $"击杀 : {ScoreManager.Instance.KillPerOneGame}";
                // Left empty when no player landed the final blow.
                PlayerKillerName.text = player.lastBlowPlayer != null ? $"击杀者: {player.lastBlowPlayer.PlayerName}" : string.Empty;

                //ブランディング用マネータイズ追加.

                if (ClickObject.ChannelName == ClickObject.AndroidChannelName.Oppo ||
                  ClickObject.ChannelName == ClickObject.AndroidChannelName.XiaoMi
                  )
                {
                    // The video button stays off for these channels; Hide and ClickNativeAd also
                    // turn it off.
                    VideoOPPOBtn.SetActive(false);

                    //OPPOの場合はネイティブ広告, 表示できなければバナー表示.
                    if (cs.GetNativeCanShow())
                    {
                        cs.HideBanner();
                        cs.ShowNativeAd();
                    }
                    else
                    {                        
                        cs.ShowBanner();
                    }
                }
                else
                {
                    cs.ShowBanner();
                }
            }
            else
            {
                //標準muu画面.
                for (int i = GameRuleController.Instance.PlayerNum - 1; i >= 0; i--)
                {
                    // Walks the in-game ranking from last to first so each call fills the next row
                    // up; with 4 players, playerRank[3] lands in row 3 and playerRank[0] in row 0.
                    // After the call, confirmedTopOrder is the row just written, which is how the
                    // player's own row is found.
                    SetConfirmedOrderData(transform.parent.Find("IngameUI").GetComponent<InGameUI>().playerRank[i]);                    
                    if (transform.parent.Find("IngameUI").GetComponent<InGameUI>().playerRank[i].PlayerName == player.PlayerName)
                    {
                        playersElement = orders[confirmedTopOrder];
                        orders[confirmedTopOrder].SetIsPlayer();
                    }
                }

                cs.OnIntersClick();
            }
            // Raises the flag so Update saves and zeroes the life count on the next frame.
            gameover = true;
        });

        // Returns the screen to its pre-round state, so the next showing fills rows from the
        // bottom again.
        StateManager.Result.OnEnd.Subscribe(_ =>
        {
            watchReward = false;
            gameObject.SetActive(false);
            gameObject.transform.GetChild(0).gameObject.SetActive(true);
            SuccessHeaderObj.SetActive(false);

            RewardRouletteButton.gameObject.SetActive(false);
            ContinueButton.gameObject.SetActive(false);
            NoAdsContinueButton.gameObject.SetActive(false);

            confirmedTopOrder = GameRuleController.Instance.PlayerNum;
            
            foreach (var item in orders)
            {
                item.Reset();
            }            

            //標準muu画面の場合 文字を戻す.
            if (ClickObject.type != ClickObject.Type.Normal)
            {
                // Puts each in-game ranking entry back to unit scale.
                for (int i = 0; i < transform.parent.Find("IngameUI").GetComponent<InGameUI>().playerRank.Count; i++)
                {
                    transform.parent.Find("IngameUI").GetComponent<InGameUI>().playerRank[i].gameObject.transform.localScale = Vector3.one;
                }
            }
        });

        // Normal type only: the first player reported lands in the bottom row and each later one a
        // row higher. A report that matches the local player's name marks that row.
        ScoreManager.Instance.OnAddPlayerName += (player) =>
        {

            //通常画面の場合は, 最後にリストに追加.
            if(ClickObject.type == ClickObject.Type.Normal)
            {
                SetConfirmedOrderData(player);

                if(player.PlayerName == this.player.PlayerName)
                {
                    playersElement = orders[confirmedTopOrder];
                    playersElement.SetIsPlayer();
                }
            }


        };
        StateManager.Result.OnUpdate.Subscribe(_ =>
        {
            // Spins the roulette button icon at 180 degrees per second while the Result state
            // updates.
            RouletteButotnIcon.Rotate(0, 0, 180 * Time.deltaTime);
        });
        // Clears all rows before the first showing.
        foreach (var item in orders)
        {
            item.Reset();
        }
    }

    public void Hide()
    {
        //OPPOの場合もバナー消す.
        if (ClickObject.ChannelName == ClickObject.AndroidChannelName.Oppo ||
              ClickObject.ChannelName == ClickObject.AndroidChannelName.XiaoMi
              )
        {
            // Acts only for the two listed channels; both click handlers call Hide before moving
            // on.
            cs.HideNativeAd();
            VideoOPPOBtn.SetActive(false);
        }

    }

    public void ClickNativeAd()
    {
        cs.ClickNativeAd();
        VideoOPPOBtn.SetActive(false);
    }

    private IEnumerator ShowButtonAnimation()
    {
        yield return new WaitForSeconds(1);

        // Shown only when hasaVedio is false. It pops through 1.1, 0.9 and 1.05 to 1 in four 0.13
        // s steps, about 0.52 s in all.
        NoAdsContinueButton.gameObject.SetActive(!ClickObject.hasaVedio);
        
        NoAdsContinueButton.transform.localScale = Vector3.zero;
        NoAdsContinueButton.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.13f).OnComplete(()=> {
            NoAdsContinueButton.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.13f).OnComplete(() => {
                NoAdsContinueButton.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.13f).OnComplete(() => {
                    NoAdsContinueButton.transform.DOScale(new Vector3(1f, 1f, 1f), 0.13f);
                });
            });
        });

        yield return new WaitForSeconds(1.7f);
        // The roulette and continue buttons, by contrast, show only when hasaVedio is true.
        RewardRouletteButton.gameObject.SetActive(ClickObject.hasaVedio);

        RewardRouletteButton.transform.localScale = Vector3.zero;
        RewardRouletteButton.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.6f);

        ContinueButton.transform.localScale = Vector3.zero;
        ContinueButton.transform.DOScale(Vector3.one, 0.4f);
        ContinueButton.gameObject.SetActive(ClickObject.hasaVedio);
    }

    //通常手順
    private void SetConfirmedOrderData(BallHolderController player)
    {

        // Decrements before writing, so the first call fills row PlayerNum-1. Any call past
        // PlayerNum drives the counter negative and is dropped by the check below.
        confirmedTopOrder--;

        if (confirmedTopOrder < 0) return;

        Order item = orders[confirmedTopOrder];
        item.SetName(player.PlayerName);
        item.SetIcon(player.Rank);

        if (ClickObject.type == ClickObject.Type.Normal)
        {
            // Normal type shows exp from the kill count and the 1-based rank, so row 2 uses rank
            // 3; other types show the summed kill count instead.
            item.SetExp(ScoreManager.CalcExp(player.killCount, (confirmedTopOrder + 1)));
        }
        else
        {
            item.SetExp(player.KillCountSum);
        }
    }

    /// <summary>
    /// リザルトヘッダーを現在の順位に合わせて変更する
    /// </summary>
    private void SetHeaderImage()
    {
        // First place gets the first header sprite, 50 up and sized 276x171. Any other place gets
        // the second sprite at native size, 50 down.
        int myOrder = ScoreManager.Instance.playerOrder;
        if (myOrder == 1)
        {
            OrderHeaderText.sprite = OrderHeaderSprite[0];
            OrderHeaderText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 50);
            OrderHeaderText.GetComponent<RectTransform>().sizeDelta = new Vector2(276, 171);
        }
        else
        {
            OrderHeaderText.sprite = OrderHeaderSprite[1];
            OrderHeaderText.SetNativeSize();
            OrderHeaderText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -50);
        }
        // Orders 1 to 3 get the top-3 base image; order 4 and below get HeaderImageUnder4.
        OrderHeaderBase.sprite = myOrder < 4 ? HeaderImageTop3 : HeaderImageUnder4;
    }

    private void backToTitle()
    {
        SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Back);
    }

    private IEnumerator CollectingStarsAnimation()
    {
        // After 0.6 s, one star flies from the exp text in kill-camera mode, or otherwise from the
        // player's row offset by the list position, to the rank gauge.
        yield return new WaitForSeconds(0.6f);

        var star = Instantiate(ExpStarPrefab, transform);
        star.gameObject.SetActive(true);

        var startPos = isKillCamMode ? ExpText.transform.localPosition : playersElement.StarPos + orderListBase.localPosition;
        var goalPos = SingletonMonoBehaviour<RankGauge>.Instance.transform.localPosition;

        // Extra stars equal currentExp minus one, clamped to 0..30: 1 exp gives none, 5 gives 4,
        // and 100 gives 30.
        int starNum = Mathf.Clamp(ScoreManager.Instance.currentExp - 1, 0, 30);

        star.PlayLocal(startPos, goalPos);
        // Only this first star refreshes the gauge with the total Exp when it lands.
        star.OnComplete += () => SingletonMonoBehaviour<RankGauge>.Instance.OnUpdateView(ScoreManager.Instance.Exp);

        StartCoroutine(AddExternalStar(starNum, startPos, goalPos));
    }

    private IEnumerator AddExternalStar(int count, Vector3 start, Vector3 goal)
    {
        // Spawns one star per frame until count are out; a count of 0 spawns none.
        while (count > 0)
        {
            count--;
            var star = Instantiate(ExpStarPrefab, transform);
            star.gameObject.SetActive(true);

            star.PlayLocal(start, goal);
            yield return null;
        }
    }
    
    public Sprite NumToOrderSprite(int order)
    {
        // Orders 1 to 3 return null. From order 4 on, orderSprite is indexed from 0, so order 4
        // gives orderSprite[0] and order 9 gives orderSprite[5], the last of its six default
        // slots.
        switch (order)
        {
            case 1:
                return null;
            case 2:
                return null;
            case 3:
                return null;
            default:
                return orderSprite[order - 4];
        }
    }

    public void OnClickContinueButton()
    {
        Hide();
        cs.OnIntersClick();
        //デバッグ.
        RewardRouletteButton.gameObject.SetActive(true);
        // The state change comes last, after the ad elements are hidden.
        backToTitle();
    }

    public void OnClickDoubleExpButton()
    {
        Hide();
        // The roulette's own closing path later raises gameover.
        watchReward = true;
        //ルーレットへ派生.
        cs.RouletteStart();
    }

	private void Update()
	{
        // Runs once per raised flag: it stores the life count under the Life key, zeroes it and
        // lowers the flag. RouletteUI.RewardOfAddLife reads that key back.
        if(gameover == true)
        {

            PlayerPrefs.SetInt("Life", player.LifeCount);
            player.LifeCount = 0;            
            gameover = false;


        }
    }

    public void HideAllOrder()
    {
        // Starts at child 1, so the first child of the list stays visible.
        for (int i = 1; i < orderListBase.childCount; i++)
        {
            orderListBase.GetChild(i).gameObject.SetActive(false); 
        }
    }

    public void ShowOrderByTime()
    {
        HideAllOrder();
        StartCoroutine(ShowOrderByTimeCor());
    }

    IEnumerator ShowOrderByTimeCor()
    {
        // Reveals every child, the first included, one per 0.05 s, so with 8 children the last
        // appears 0.35 s in.
        for (int i = 0; i < orderListBase.childCount; i++)
        {
            orderListBase.GetChild(i).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.05f);            
        }
	}
}
