/*
 * Draws one wheel slice for a reward: a radial fill sized by its probability and rotated to start
 * at its cumulative share, with its text, icon and colors applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoulettePart : MonoBehaviour
{
    [SerializeField]
    private Image Base;

    [SerializeField]
    private Text message;

    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text subText;

    public void Set(RouletteUI.RewardData reward)
    {
        float from = -reward.accumulationProb * 360;
        float end = -(reward.accumulationProb + reward.probability) * 360;
        // Half the slice's signed span: a probability of 0.25 makes end minus from equal -90, so
        // the labels turn -45 degrees.
        float labelAngle = (end - from) * 0.5f;

        // fillAmount takes the probability directly, so probabilities are fractions of a full turn
        // in 0..1.
        Base.fillAmount = reward.probability;        
        Base.transform.localRotation = Quaternion.Euler(0,0,-reward.accumulationProb * 360);
        Base.color = reward.baseColor;

        icon.sprite = reward.icon;
        message.text = reward.text;
        subText.text = reward.subText;

        message.color = reward.textColor;
        subText.color = reward.textColor;
        icon.color = reward.textColor;

        message.transform.localRotation = Quaternion.Euler(0, 0, labelAngle);
        subText.transform.localRotation = Quaternion.Euler(0, 0, labelAngle);
        icon.transform.localRotation = Quaternion.Euler(0, 0, labelAngle);
    }
}
