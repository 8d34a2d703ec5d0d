/*
 * Holds the match's player count, eight unless the scene sets another.
 */
using UnityEngine;

public class GameRuleController : SingletonMonoBehaviour<GameRuleController>
{
    [SerializeField]
    private int playerNum = 8;

    public int PlayerNum => playerNum;
}
