/*
 * Keeps at most one instance per type, keyed by the exact type argument, so an object registered
 * as a class can't be resolved through its interface. Registering again replaces the earlier
 * instance. Resolve throws when nothing is registered; TryResolve returns false and the type's
 * default instead.
 */
using System;
using System.Collections.Generic;

namespace Tallerel
{
    /// <summary>
    /// Registry of the shared services (one instance per type) that the add-in's start creates.
    /// </summary>
    public static class IoC
    {
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void Register<T>(T instance)
        {
            lock (Instances) Instances[typeof(T)] = instance;
        }

        public static bool TryResolve<T>(out T instance)
        {
            object value;
            lock (Instances)
            {
                var found = Instances.TryGetValue(typeof(T), out value);
                instance = found ? (T)value : default(T);
                return found;
            }
        }

        public static T Resolve<T>()
        {
            T instance;
            if (!TryResolve(out instance))
                throw new InvalidOperationException("No instance of " + typeof(T).FullName + " is registered");
            return instance;
        }
    }
}
