// Stand-in for Zenject's signals: a SignalBus that checks that each fired signal is declared (nothing subscribes).
using System;
using System.Collections.Generic;

namespace Zenject
{
    public class SignalBus
    {
        private readonly HashSet<Type> _declared = new HashSet<Type>();

        internal void Declare(Type signal) { _declared.Add(signal); }

        public void Fire<TSignal>(TSignal signal)
        {
            if (!_declared.Contains(typeof(TSignal))) throw new ZenjectException("Fired undeclared signal '" + typeof(TSignal).Name + "'!");
        }
    }

    public static class SignalBusInstaller
    {
        public static void Install(DiContainer container) { container.Bind<SignalBus>().FromInstance(new SignalBus()); }
    }
}
