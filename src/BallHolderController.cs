using UnityEngine;

// A ball's holder in the match. The ball game itself is not in these sources: it sets these values.
public class BallHolderController : MonoBehaviour
{
    public string PlayerName;
    public int Rank;
    public int killCount;
    public int KillCountSum;
    public int LifeCount;
    public BallHolderController lastBlowPlayer;
}
