// Stand-in for Zenject's signals: a SignalBus that delivers each fired signal to the subscribers of its type.
using System;
using System.Collections.Generic;

namespace Zenject
{
    public class SignalBus
    {
        private readonly HashSet<Type> _declared = new HashSet<Type>();
        private readonly Dictionary<Type, List<Delegate>> _subscribers = new Dictionary<Type, List<Delegate>>();

        internal void Declare(Type signal) { _declared.Add(signal); }

        public void Fire<TSignal>(TSignal signal)
        {
            if (!_declared.Contains(typeof(TSignal))) throw new ZenjectException("Fired undeclared signal '" + typeof(TSignal).Name + "'!");
            List<Delegate> handlers;
            if (!_subscribers.TryGetValue(typeof(TSignal), out handlers)) return;
            foreach (var handler in handlers.ToArray())
            {
                if (handler is Action<TSignal> withSignal) withSignal(signal);
                else ((Action)handler)();
            }
        }

        public void Subscribe<TSignal>(Action<TSignal> callback) { Add(typeof(TSignal), callback); }
        public void Subscribe<TSignal>(Action callback) { Add(typeof(TSignal), callback); }
        public void Unsubscribe<TSignal>(Action<TSignal> callback) { Remove(typeof(TSignal), callback); }
        public void Unsubscribe<TSignal>(Action callback) { Remove(typeof(TSignal), callback); }

        private void Add(Type signal, Delegate callback)
        {
            if (!_subscribers.ContainsKey(signal)) _subscribers[signal] = new List<Delegate>();
            _subscribers[signal].Add(callback);
        }

        private void Remove(Type signal, Delegate callback)
        {
            if (_subscribers.ContainsKey(signal)) _subscribers[signal].Remove(callback);
        }
    }

    public static class SignalBusInstaller
    {
        public static void Install(DiContainer container) { container.Bind<SignalBus>().FromInstance(new SignalBus()); }
    }
}
