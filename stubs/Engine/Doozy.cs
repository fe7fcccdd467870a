// Stand-in for the Doozy UI manager (signals, views, buttons): signals reach the receivers connected
// to their stream, views keep a database and a visible flag, buttons fire their behaviours on a
// click. Every signal and every view shown or hidden is printed. Not Doozy's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.UIManager;
using UnityEngine;
using UnityEngine.Events;

namespace Doozy.Runtime.Signals
{
    public class Signal
    {
        public string category, name, message;

        public static bool Send(string streamCategory, string streamName, string message = "")
        {
            Debug.Log($"[signal] {streamCategory}/{streamName} {message}".TrimEnd());
            SignalStream.Get(streamCategory, streamName).Send(new Signal { category = streamCategory, name = streamName, message = message });
            return true;
        }
    }

    public class SignalStream
    {
        static readonly Dictionary<(string, string), SignalStream> streams = new Dictionary<(string, string), SignalStream>();
        readonly List<SignalReceiver> receivers = new List<SignalReceiver>();

        public static SignalStream Get(string category, string name)
        {
            if (!streams.TryGetValue((category, name), out var stream)) streams[(category, name)] = stream = new SignalStream();
            return stream;
        }

        public void ConnectReceiver(SignalReceiver receiver) => receivers.Add(receiver);
        public void DisconnectReceiver(SignalReceiver receiver) => receivers.Remove(receiver);

        internal void Send(Signal signal)
        {
            foreach (var r in receivers.ToArray()) r.callback?.Invoke(signal);
        }
    }

    public class SignalReceiver
    {
        internal Action<Signal> callback;

        public SignalReceiver SetOnSignalCallback(Action<Signal> onSignal)
        {
            callback = onSignal;
            return this;
        }
    }
}

namespace Doozy.Runtime.UIManager
{
    public class UIBehaviour
    {
        public enum Name
        {
            Click,
            PointerClick,
        }

        public Name name;
        public UnityEvent Event = new UnityEvent();
    }
}

namespace Doozy.Runtime.UIManager.Components
{
    public class UIBehaviours
    {
        internal readonly List<UIBehaviour> list = new List<UIBehaviour>();

        public UIBehaviour AddBehaviour(UIBehaviour.Name name)
        {
            var behaviour = list.FirstOrDefault(b => b.name == name);
            if (behaviour == null) list.Add(behaviour = new UIBehaviour { name = name });
            return behaviour;
        }
    }

    public class UIButton : MonoBehaviour
    {
        public UIBehaviours behaviours = new UIBehaviours();

        public void RemoveBehaviour(UIBehaviour.Name name) => behaviours.list.RemoveAll(b => b.name == name);

        /// <summary>A tap: the click and pointer-click behaviours fire.</summary>
        public void Click()
        {
            Debug.Log("[click] " + name);
            foreach (var b in behaviours.list.ToArray()) b.Event.Invoke();
        }
    }
}

namespace Doozy.Runtime.UIManager.Containers
{
    public class UIContainerComponent<T> : MonoBehaviour where T : UIContainerComponent<T>
    {
        public static readonly List<T> database = new List<T>();

        void Awake() => database.Add((T)this);
        void OnDestroy() => database.Remove((T)this);
    }

    public class UIViewId
    {
        public string Category, Name;
    }

    public class UIView : UIContainerComponent<UIView>
    {
        public UIViewId Id = new UIViewId();
        public bool isVisible { get; private set; }

        /// <summary>Raised when a hidden view starts to show.</summary>
        public event Action ShowStarted;

        /// <summary>
        /// Show, InstantShow and every Hide set the flag at once in this stub, and Hide ignores its
        /// instant argument. Doozy's Show and Hide play the view's animations, and only the instant
        /// forms skip them.
        /// </summary>
        public void Show() => SetVisible(true);
        public void InstantShow() => SetVisible(true);
        public void Hide() => SetVisible(false);
        public void Hide(bool instant) => SetVisible(false);
        public void InstantHide() => SetVisible(false);

        void SetVisible(bool visible)
        {
            if (visible == isVisible) return;
            isVisible = visible;
            Debug.Log($"[view] {Id.Category}/{Id.Name} {(visible ? "shown" : "hidden")}");
            if (visible) ShowStarted?.Invoke();
        }
    }
}
