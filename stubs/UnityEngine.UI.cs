// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): the members the game calls.
// Nothing is drawn; PlayerLoop.Screen lists the active Texts and Image sprites.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Color color;
        public float fillAmount = 1;

        public void SetNativeSize() => ((RectTransform)transform).sizeDelta = sprite.size;
    }

    public class Text : Component
    {
        public string text = string.Empty;
        public Color color;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
