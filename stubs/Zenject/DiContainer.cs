// Stand-in for Zenject's DiContainer and binders: the binding calls the project uses, and real injection ([Inject], [InjectOptional]).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public bool Optional { get; set; }
        public object Id { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface IFactory { }
    public interface IFactory<TValue> : IFactory { TValue Create(); }
    public interface IFactory<TParam1, TValue> : IFactory { TValue Create(TParam1 param); }
    public interface IFactory<TParam1, TParam2, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2); }

    /// <summary>One binding: its contracts, and how (and how often) it makes what it hands out.</summary>
    public class ConcreteBinder
    {
        internal readonly DiContainer container;
        internal readonly List<Type> contracts;
        internal Type concrete;
        internal Func<object> custom;
        internal bool single;
        internal bool newGameObject;
        internal string gameObjectName;
        internal string transformGroup;
        internal object cached;
        internal bool made;

        internal ConcreteBinder(DiContainer container, IEnumerable<Type> contracts, Type concrete)
        {
            this.container = container;
            this.contracts = contracts.ToList();
            this.concrete = concrete;
        }

        public ConcreteBinder To<TConcrete>() { concrete = typeof(TConcrete); return this; }
        public ConcreteBinder FromInstance(object instance) { custom = () => instance; single = true; return this; }
        public ConcreteBinder FromNewComponentOnNewGameObject() { newGameObject = true; return this; }
        public ConcreteBinder FromResolve() { var c = concrete; custom = () => container.Resolve(c); return this; }
        public ConcreteBinder WithGameObjectName(string name) { gameObjectName = name; return this; }
        public ConcreteBinder UnderTransformGroup(string group) { transformGroup = group; return this; }
        public ConcreteBinder AsSingle() { single = true; return this; }

        /// <summary>The factory binding: the contract is served by an injected instance of TFactory.</summary>
        public ConcreteBinder FromFactory<TFactory>() { concrete = typeof(TFactory); single = true; return this; }

        /// <summary>
        /// With FromFactory the concrete type is TFactory, so this hands out the factory instance
        /// itself; Zenject instead calls that factory's Create and hands out what it returns.
        /// </summary>
        internal object Get()
        {
            if (single && made) return cached;
            object value;
            if (custom != null) value = custom();
            else if (single && container.singletons.TryGetValue(concrete, out var shared)) value = shared;
            else
            {
                value = newGameObject ? container.NewComponentOnNewGameObject(concrete, gameObjectName, transformGroup) : container.Instantiate(concrete);
                if (single) container.singletons[concrete] = value;
            }
            if (single) { cached = value; made = true; }
            return value;
        }
    }

    public class DiContainer
    {
        private readonly List<ConcreteBinder> bindings = new List<ConcreteBinder>();
        internal readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        private readonly HashSet<object> injected = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public DiContainer() { Bind<DiContainer>().FromInstance(this); }

        public ConcreteBinder Bind<TContract>() { return Bind(typeof(TContract)); }

        public ConcreteBinder Bind(params Type[] contracts)
        {
            var binder = new ConcreteBinder(this, contracts, contracts[0]);
            bindings.Add(binder);
            return binder;
        }

        public ConcreteBinder BindInterfacesTo<TConcrete>() { return Add(Interfaces(typeof(TConcrete)), typeof(TConcrete)); }
        public ConcreteBinder BindIFactory<TParam1, TParam2, TValue>() { return Add(new[] { typeof(IFactory<TParam1, TParam2, TValue>) }, null); }

        private static IEnumerable<Type> Interfaces(Type type)
        {
            return type.GetInterfaces();
        }

        private ConcreteBinder Add(IEnumerable<Type> contracts, Type concrete)
        {
            var binder = new ConcreteBinder(this, contracts, concrete);
            bindings.Add(binder);
            return binder;
        }

        public bool HasBinding<TContract>() { return HasBinding(typeof(TContract)); }
        public bool HasBinding(Type contract) { return bindings.Any(b => b.contracts.Contains(contract)); }

        public TContract Resolve<TContract>() { return (TContract)Resolve(typeof(TContract)); }

        public object Resolve(Type contract)
        {
            var found = bindings.Where(b => b.contracts.Contains(contract)).ToList();
            if (found.Count == 0) throw new ZenjectException("Unable to resolve '" + contract.Name + "': nothing is bound to it.");
            if (found.Count > 1) throw new ZenjectException("Found multiple matches when only one was expected for type '" + contract.Name + "'.");
            return found[0].Get();
        }

        public List<TContract> ResolveAll<TContract>()
        {
            return bindings.Where(b => b.contracts.Contains(typeof(TContract))).Select(b => (TContract)b.Get()).Distinct().ToList();
        }

        /// <summary>Creates a plain class through its constructor (the [Inject] one, else the one with most parameters), then injects it.</summary>
        public T Instantiate<T>() { return (T)Instantiate(typeof(T)); }

        public object Instantiate(Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) throw new ZenjectException("'" + type.Name + "' is a component: bind it with FromNewComponentOnNewGameObject.");
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true)) ?? ctors.OrderByDescending(c => c.GetParameters().Length).First();
            var instance = ctor.Invoke(ctor.GetParameters().Select(ResolveParameter).ToArray());
            Inject(instance);
            return instance;
        }

        internal object NewComponentOnNewGameObject(Type type, string name, string group)
        {
            var go = new GameObject(name ?? type.Name);
            if (group != null)
            {
                var parent = Host.Scene.FirstOrDefault(g => g.name == group && g.transform.parent == null) ?? new GameObject(group);
                go.transform.SetParent(parent.transform, false);
            }
            go.SetActive(false);
            var component = go.AddComponent(type);
            Inject(component);
            go.SetActive(true);
            return component;
        }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            return (T)InstantiateComponent(typeof(T), gameObject);
        }

        public Component InstantiateComponent(Type componentType, GameObject gameObject)
        {
            var component = gameObject.AddComponent(componentType);
            Inject(component);
            return component;
        }

        public void DeclareSignal<TSignal>() { Resolve<SignalBus>().Declare(typeof(TSignal)); }

        /// <summary>Injects [Inject]/[InjectOptional] fields, properties and methods, base classes first, any access level.</summary>
        public void Inject(object injectable)
        {
            if (!injected.Add(injectable)) return;
            var chain = new List<Type>();
            for (var t = injectable.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var type in chain)
            {
                foreach (var field in type.GetFields(flags))
                {
                    var inject = field.GetCustomAttribute<InjectAttribute>(true);
                    if (inject != null) field.SetValue(injectable, ResolveMember(field.FieldType, inject.Optional, field.Name));
                }
                foreach (var property in type.GetProperties(flags))
                {
                    var inject = property.GetCustomAttribute<InjectAttribute>(true);
                    if (inject != null) property.SetValue(injectable, ResolveMember(property.PropertyType, inject.Optional, property.Name));
                }
            }
            foreach (var type in chain)
                foreach (var method in type.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                    method.Invoke(injectable, method.GetParameters().Select(ResolveParameter).ToArray());
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) Inject(behaviour);
        }

        private object ResolveParameter(ParameterInfo parameter)
        {
            var inject = parameter.GetCustomAttribute<InjectAttribute>(true);
            bool optional = (inject != null && inject.Optional) || parameter.HasDefaultValue;
            var value = ResolveMember(parameter.ParameterType, optional, parameter.Name);
            return value == null && parameter.HasDefaultValue ? parameter.DefaultValue : value;
        }

        private object ResolveMember(Type type, bool optional, string member)
        {
            if (HasBinding(type)) return Resolve(type);
            if (optional) return null;
            throw new ZenjectException("Unable to resolve '" + type.Name + "' while injecting '" + member + "'.");
        }
    }
}

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> items) { return !items.Any(); }
    }

    public static class Assert
    {
        public static void IsNotNull(object value)
        {
            if (value == null || (value is UnityEngine.Object o && o == null)) throw new Exception("Assert Hit! Found null pointer when value was expected");
        }
    }
}
