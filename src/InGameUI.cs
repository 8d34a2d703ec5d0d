using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class InGameUI : MonoBehaviour
{
    public int TimeCutDown;

    // First place first.
    public List<BallHolderController> playerRank = new List<BallHolderController>();

    void Start()
    {
        // Each player who leaves the match ranks above those who left before.
        ScoreManager.Instance.OnAddPlayerName += player => playerRank.Insert(0, player);
        StateManager.Back.OnStart.Subscribe(_ => playerRank.Clear());
    }
}
