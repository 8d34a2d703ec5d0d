/*
 * Runs the reward wheel shown in the RouletteUI state. Init gives each reward its cumulative start
 * and spawns a slice and a divider for it. Pressing start spins once: a uniform roll is matched
 * against the cumulative probabilities, and the wheel is tweened to land inside the chosen slice.
 * On landing, the reward panel shows and the reward's UnityEvent runs; the wheel then shifts to
 * the Back state and raises ResultUI.gameover. The shown and spinning flags, reset in Update,
 * allow one spin per showing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Serialization;
using DG.Tweening;
using UniRx;
using HyperCasual;

public class RouletteUI : MonoBehaviour
{
    [System.Serializable]
    public class RewardData
    {
        public float probability;
        public string text;
        public string subText;
        public Sprite icon;
        public Color baseColor;
        public Color textColor;
        public RoulettePart PartBasePrefab;
        public UnityEvent action;

        /// <summary>
        /// Sum of the probabilities of all earlier rewards. It is not serialized and is rebuilt in
        /// Init.
        /// </summary>
        [System.NonSerialized]
        public float accumulationProb;
    }

    [SerializeField]
    private BallHolderController player;

    [SerializeField]
    private Button StartSpinButton;

    [SerializeField]
    private Button EndButton;

    [SerializeField]
    private Transform rouletteRotaterBase;

    [SerializeField]
    private Image roulettePartitionPrefab;
    
    [SerializeField]
    private Transform RewardViewBase;

    [SerializeField]
    private Transform RewardViewLight;

    [SerializeField]
    private Image RewardViewIcon;

    [SerializeField]
    private Text RewardViewName;

    [SerializeField]
    private UnityAction test;

    [SerializeField]
    private RewardData[] rewards;

    /// <summary>
    /// Running result-panel coroutine, kept so a new spin can stop it; cleared partway through that
    /// coroutine.
    /// </summary>
    private Coroutine buttonAnimationCoroutine;

    private bool shown;
    private bool spinning;
    private Vector2 startSpinButtonPos;


    public ClickObject cs;

    // Use this for initialization
    void Start()
    {
        // Cached before any tween moves the button, so Update can put it back for each showing.
        startSpinButtonPos = StartSpinButton.gameObject.GetComponent<RectTransform>().anchoredPosition;
        Init();
    }

    private void Init()
    {
        // Hidden until the RouletteUI state starts.
        gameObject.SetActive(false);
        // Observableを登録 
        StateManager.RouletteUI.OnStart.Subscribe(_ =>
        {
            gameObject.SetActive(true);
            EndButton.gameObject.SetActive(false);
            StartSpinButton.gameObject.SetActive(false);
            RewardViewBase.gameObject.SetActive(false);

            StartCoroutine(ShowStartButtonAnimation());
            cs.OnIntersClick();
        });
        StateManager.RouletteUI.OnEnd.Subscribe(_ =>
        {
            gameObject.SetActive(false);
        });
        StateManager.RouletteUI.OnFixedUpdate.Subscribe(_ =>
        {
            // Turns the reward light 100 degrees per second on the fixed update stream.
            RewardViewLight.Rotate(0, 0, 100 * Time.deltaTime);
        });
        StartSpinButton.onClick.AddListener(() =>
        {
            StartSpinRoulette();
        });

        float accumulationProb = 0;
        EndButton.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Back);
            RewardViewBase.gameObject.SetActive(false);
            shown = false;
			ResultUI.gameover = true;

            gameObject.SetActive(false);
        });
        // Prefix sums in array order: probabilities 0.5, 0.3 and 0.2 give starts of 0, 0.5 and
        // 0.8.
        for (int i = 0; i < rewards.Length; i++)
        {
            rewards[i].accumulationProb = accumulationProb;

            accumulationProb += rewards[i].probability;
        }


        foreach (var item in rewards)
        {
            var roulettePart = Instantiate(item.PartBasePrefab, rouletteRotaterBase);
            roulettePart.gameObject.SetActive(true);
            roulettePart.Set(item);
        }
                
        // Dividers are added after all slices, so as later siblings they draw on top; each sits at
        // its reward's start angle.
        foreach (var item in rewards)
        {
            var roulettePart = Instantiate(roulettePartitionPrefab, rouletteRotaterBase);
            roulettePart.gameObject.SetActive(true);
            roulettePart.transform.localRotation = Quaternion.Euler(0,0,-item.accumulationProb * 360);
        }
    }

    private void StartSpinRoulette()
    {
        // Ignores presses while a spin is under way; Update clears the flag on the next showing.
        if (spinning) return;
        spinning = true;
        if(buttonAnimationCoroutine != null)
        {
            StopCoroutine(buttonAnimationCoroutine);
        }
        EndButton.gameObject.SetActive(false);
        RewardViewBase.gameObject.SetActive(false);

        // Slides the start button 600 down from where it is, then hides it.
        StartSpinButton.transform
            .DOLocalMoveY(-600, 0.8f)
            .SetRelative()
            .SetEase(Ease.InBack)
            .OnComplete ( () => {
                        StartSpinButton.gameObject.SetActive(false);
            })
        ;

        SpinRoulette();
    }

    private void SpinRoulette()
    {
        // The first reward whose cumulative end reaches the roll wins: with 0.5, 0.3 and 0.2, a
        // roll of 0.65 first reaches 0.8 and picks the second reward. If the probabilities sum
        // below 1, rolls above the total fall back to rewards[0].
        float roll = Random.value;

        var reward = rewards.FirstOrDefault( r => r.accumulationProb + r.probability >= roll) ?? rewards[0];

        float startAngle = (reward.accumulationProb) * 360;
        float spanAngle = (reward.probability) * 360;

        // The integer Range excludes its max, giving 12 to 17 full turns. A point 10% to 90% into
        // the slice is added, so a slice starting at 180 with span 108 stops between 190.8 and
        // 277.2 and never on a divider.
        int cyclesNum = Random.Range(12, 18);
        float goalAngle = (cyclesNum) * 360 + Mathf.Lerp(startAngle, startAngle + spanAngle, Random.value * 0.8f + 0.1f);
        float angle = rouletteRotaterBase.localRotation.eulerAngles.z;

        // Both tweens share angle. The first speeds up to 40% of goalAngle in 1.4 s; the second,
        // delayed by the same 1.4 s, eases out over 7 s to goalAngle, so the spin lasts 8.4 s.
        DOTween.To (
            ()      => angle,
            n       => { angle = n; rouletteRotaterBase.localRotation = Quaternion.Euler(0f , 0f, n);},
            (goalAngle * 0.4f),
            1.4f
        )
        .SetEase(Ease.InQuad);

        DOTween.To (
            ()      => angle,
            n       => { angle = n; rouletteRotaterBase.localRotation = Quaternion.Euler(0f , 0f, n);},
            goalAngle,
            7
        )
        .SetEase(Ease.OutExpo)
        .SetDelay(1.4f)
        .OnComplete (() => {
            // The panel starts first, then the reward's action runs.
            buttonAnimationCoroutine = StartCoroutine(ShowButtonAnimation(reward));
            reward.action.Invoke();
        });
    }

    private IEnumerator ShowStartButtonAnimation()
    {
        yield return new WaitForSeconds(0.4f);

        StartSpinButton.gameObject.SetActive(true);
        // Drops the button 80 below where it is and tweens it back up 80, so it ends where it
        // started.
        StartSpinButton.transform.localPosition -= Vector3.up * 80;

        StartSpinButton.transform
            .DOLocalMoveY(80, 0.8f)
            .SetRelative()
            .SetEase(Ease.OutBack)
        ;
    }

    private IEnumerator ShowButtonAnimation(RewardData reward)
    {
        RewardViewIcon.sprite = reward.icon;
        RewardViewIcon.gameObject.SetActive(false);
        // Reads subText, a space, then text; an empty subText leaves just text.
        RewardViewName.text = reward.subText + (string.IsNullOrEmpty(reward.subText) ? string.Empty : " ") + reward.text;
        RewardViewBase.gameObject.SetActive(true);

        RewardViewBase.localScale = Vector3.zero;
        RewardViewBase.DOScale(1, 0.7f).SetEase(Ease.OutBack);

        RewardViewIcon.gameObject.SetActive(true);
        RewardViewIcon.transform.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetDelay(0.45f);

        yield return new WaitForSeconds(1);

        EndButton.transform.localScale = Vector3.zero;
        EndButton.transform.DOScale(Vector3.one, 0.4f);
        EndButton.gameObject.SetActive(false);

        // Cleared once the panel is up, so a later spin no longer stops this coroutine.
        buttonAnimationCoroutine = null;

        yield return new WaitForSeconds(1);

        // One second later the wheel closes. Clearing shown lets Update reset the start button on
        // the next showing, and raising gameover has ResultUI store the life count.
        SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Back);

        RewardViewBase.gameObject.SetActive(false);
        shown = false;
		ResultUI.gameover = true;

		gameObject.SetActive(false);
    }

    public void RewardOfAddLife() {
        // A missing Life key reads as 0, so the first reward stores 1; the player then takes the
        // stored value.
        PlayerPrefs.SetInt("Life", PlayerPrefs.GetInt("Life") + 1);
        player.LifeCount = PlayerPrefs.GetInt("Life");
    }

    public void RewardOfAddExp(float mul) {
        // Passes the multiplier to ScoreManager, then redraws the rank gauge with the new total
        // Exp.
        ScoreManager.Instance.AddExtExp(mul);
        SingletonMonoBehaviour<RankGauge>.Instance.OnUpdateView(ScoreManager.Instance.Exp);
    }

	private void Update()
	{
		// Resets the spin button once per showing of the wheel; shown is cleared on exit.
		if(gameObject.activeSelf == true && shown == false)
		{
            shown = true;
            // Clearing spinning lets StartSpinRoulette run again, and the button goes back to its
            // cached spot.
            spinning = false;
            StartSpinButton.gameObject.SetActive(true);
            StartSpinButton.gameObject.GetComponent<RectTransform>().anchoredPosition = startSpinButtonPos;

        }
	}
}
