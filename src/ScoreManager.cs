using System;
using UnityEngine;
using UniRx;

public class ScoreManager : SingletonMonoBehaviour<ScoreManager>
{
    [SerializeField]
    private BallHolderController player;

    public int playerOrder;
    public int currentExp;
    public int KillPerOneGame;
    public int Exp;

    private int leftPlayers;

    public event Action<BallHolderController> OnAddPlayerName;

    void Start()
    {
        StateManager.Back.OnStart.Subscribe(_ => leftPlayers = 0);
    }

    // Takes each player as it leaves the match, the winner last; once every place is taken the result starts.
    public void AddPlayerName(BallHolderController ball)
    {
        int order = GameRuleController.Instance.PlayerNum - leftPlayers++;
        if (ball == player)
        {
            playerOrder = order;
            KillPerOneGame = ball.killCount;
            currentExp = CalcExp(ball.killCount, order);
            Exp += currentExp;
        }
        OnAddPlayerName?.Invoke(ball);

        if (order == 1)
        {
            SingletonMonoBehaviour<StateManager>.Instance.ShiftTo(StateManager.Result);
        }
    }

    // The roulette's exp reward: this match's exp becomes mul times as much.
    public void AddExtExp(float mul)
    {
        int extra = (int)(currentExp * mul) - currentExp;
        currentExp += extra;
        Exp += extra;
    }

    public static int CalcExp(int killCount, int order)
    {
        return killCount * 10 + 100 / order;
    }
}
