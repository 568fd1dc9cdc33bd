using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraTo
{
    /// <summary>
    /// Registers the app's services and view models; each registration can be chained.
    /// </summary>
    public interface IDependencyContainer
    {
        IDependencyContainer Register<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class;
    }

    /// <summary>
    /// The app's resolver, set once at start by the platform.
    /// </summary>
    public static class Resolver
    {
        static IResolver _resolver;

        /// <summary>
        /// Gets a value indicating whether a resolver is set.
        /// </summary>
        public static bool IsSet => _resolver != null;

        /// <summary>
        /// Sets the resolver.
        /// </summary>
        public static void SetResolver(IResolver resolver)
        {
            _resolver = resolver;
        }

        /// <summary>
        /// Resolves T, or null when it is not registered.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            return _resolver?.Resolve<T>();
        }

        /// <summary>
        /// Resolves the type, or null when it is not registered.
        /// </summary>
        public static object Resolve(Type type)
        {
            return _resolver?.Resolve(type);
        }
    }

    /// <summary>
    /// A small container: a type registration makes a new instance at each resolve, and a
    /// function registration calls its function. The latest registration of a type wins.
    /// </summary>
    public class SimpleContainer : IDependencyContainer, IResolver
    {
        readonly Dictionary<Type, List<Func<IResolver, object>>> _services = new Dictionary<Type, List<Func<IResolver, object>>>();

        /// <summary>
        /// Registers TTo as the implementation of TFrom.
        /// </summary>
        public IDependencyContainer Register<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            return Add(typeof(TFrom), r => Create(typeof(TTo)));
        }

        /// <summary>
        /// Registers a function that makes T.
        /// </summary>
        public IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class
        {
            return Add(typeof(T), r => func(r));
        }

        /// <summary>
        /// Gets the resolver of this container.
        /// </summary>
        public IResolver GetResolver()
        {
            return this;
        }

        public T Resolve<T>() where T : class
        {
            return Resolve(typeof(T)) as T;
        }

        public object Resolve(Type type)
        {
            return _services.TryGetValue(type, out var list) ? list[list.Count - 1](this) : null;
        }

        public IEnumerable<T> ResolveAll<T>() where T : class
        {
            return ResolveAll(typeof(T)).Cast<T>();
        }

        public IEnumerable<object> ResolveAll(Type type)
        {
            return _services.TryGetValue(type, out var list) ? list.Select(f => f(this)).ToList() : new List<object>();
        }

        public bool IsRegistered(Type type)
        {
            return _services.ContainsKey(type);
        }

        public bool IsRegistered<T>() where T : class
        {
            return IsRegistered(typeof(T));
        }

        IDependencyContainer Add(Type type, Func<IResolver, object> func)
        {
            if (!_services.TryGetValue(type, out var list))
            {
                _services[type] = list = new List<Func<IResolver, object>>();
            }
            list.Add(func);
            return this;
        }

        object Create(Type type)
        {
            var ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
