using System;
using UnityEngine;
using DG.Tweening;

public class StarAnimation : MonoBehaviour
{
    [SerializeField]
    private float duration = 0.6f;

    public event Action OnComplete;

    // Flies the star in local space, then raises OnComplete and removes it.
    public void PlayLocal(Vector3 start, Vector3 goal)
    {
        transform.localPosition = start;
        transform.DOLocalMove(goal, duration).SetEase(Ease.InQuad).OnComplete(() =>
        {
            OnComplete?.Invoke();
            Destroy(gameObject);
        });
    }
}
