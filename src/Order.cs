/*
 * One row of the result's ranking list. The setters fill in its place and that place's color, the
 * name, the exp and the rank icon, and they show the player mark. Reset clears the name and exp
 * and hides the icon and mark, but leaves the place text as it was. SetIcon's rank must index
 * rankSprites, which holds four sprites in the scene, or it throws.
 */
using UnityEngine;
using UnityEngine.UI;

// A row of the result's ranking list.
public class Order : MonoBehaviour
{
    [SerializeField]
    private Text orderText;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text expText;

    [SerializeField]
    private Image rankIcon;

    [SerializeField]
    private Sprite[] rankSprites;

    [SerializeField]
    private GameObject playerMark;

    // Where the exp stars start, in the list's space.
    public Vector3 StarPos => transform.localPosition + expText.transform.localPosition;

    public void SetOrder(int order, Color color)
    {
        orderText.text = order.ToString();
        orderText.color = color;
    }

    public void SetName(string playerName) => nameText.text = playerName;
    public void SetExp(int exp) => expText.text = exp.ToString();
    public void SetIsPlayer() => playerMark.SetActive(true);

    public void SetIcon(int rank)
    {
        rankIcon.sprite = rankSprites[rank];
        rankIcon.gameObject.SetActive(true);
    }

    public void Reset()
    {
        nameText.text = expText.text = string.Empty;
        rankIcon.gameObject.SetActive(false);
        playerMark.SetActive(false);
    }
}
