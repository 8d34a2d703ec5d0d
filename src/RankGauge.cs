using UnityEngine;
using UnityEngine.UI;

public class RankGauge : SingletonMonoBehaviour<RankGauge>
{
    [SerializeField]
    private Text rankText;

    [SerializeField]
    private Image gauge;

    [SerializeField]
    private int expPerRank = 100;

    // Shows the rank reached with the total exp, and the way to the next rank on the gauge.
    public void OnUpdateView(int exp)
    {
        rankText.text = $"Rank {exp / expPerRank + 1}";
        gauge.fillAmount = (float)(exp % expPerRank) / expPerRank;
    }
}
