/*
 * Dependency container abstraction: resolve one or all registrations, generically or by Type, and
 * check whether a type is registered.
 */
using System;
using System.Collections.Generic;

namespace QuaraTo
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;
        object Resolve(Type type);

        IEnumerable<T> ResolveAll<T>() where T : class;
        IEnumerable<object> ResolveAll(Type type);

        bool IsRegistered(Type type);
        bool IsRegistered<T>() where T : class;

    }
}
