// Stand-in for Unity's UI widgets, events and event triggers, and for DOTween's moves, which
// here reach their target at once.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction ();
    public delegate void UnityAction<T0> (T0 arg0);

    public class UnityEvent {
        private List<UnityAction> calls = new List<UnityAction>();

        public void AddListener (UnityAction call) {
            this.calls.Add(call);
        }

        public void RemoveAllListeners () {
            this.calls.Clear();
        }

        public void Invoke () {
            foreach (UnityAction call in this.calls.ToArray()) {
                call();
            }
        }
    }

    public class UnityEvent<T0> {
        private List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener (UnityAction<T0> call) {
            this.calls.Add(call);
        }

        public void RemoveAllListeners () {
            this.calls.Clear();
        }

        public void Invoke (T0 arg0) {
            foreach (UnityAction<T0> call in this.calls.ToArray()) {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
    }

    public class Image : Component {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Button : Component {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Component {
        /// <summary>
        /// A plain field: setting it fires nothing, while Unity's Toggle invokes onValueChanged
        /// when isOn changes.
        /// </summary>
        public bool isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
    }

    public class ScrollRect : Component {
        public float verticalNormalizedPosition;
    }
}

namespace UnityEngine.EventSystems {
    public class BaseEventData {
    }

    public enum EventTriggerType {
        PointerEnter,
        PointerExit
    }

    public class EventTrigger : Component {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData> {
        }

        public class Entry {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
    }
}

namespace DG.Tweening {
    using UnityEngine;

    public static class ShortcutExtensions {
        /// <summary>
        /// Returns nothing; DOTween's DOMoveY returns the tween it starts.
        /// </summary>
        public static void DOMoveY (this Transform target, float endValue, float duration) {
            target.position = new Vector3(target.position.x, endValue, target.position.z);
        }

        public static void DOLocalMoveY (this Transform target, float endValue, float duration) {
            target.localPosition = new Vector3(target.localPosition.x, endValue, target.localPosition.z);
        }
    }
}
