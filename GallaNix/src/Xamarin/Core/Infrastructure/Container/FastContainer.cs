using System;
using System.Collections.Generic;

namespace Xamarin.Core.Infrastructure.Container
{
    public enum ReuseScope
    {
        None,
        Application
    }

    public interface IResolver
    {
        T Resolve<T>();
    }

    public interface IRegistration
    {
        void ReusedWithin(ReuseScope scope);
    }

    /// <summary>
    /// Service locator: registrations are lazy factories; ReuseScope.Application keeps the first
    /// instance created, ReuseScope.None (the default) creates a new one on every Resolve.
    /// </summary>
    public static class FastContainer
    {
        private static readonly Dictionary<Type, Registration> Registrations = new Dictionary<Type, Registration>();
        private static readonly IResolver Resolver = new ContainerResolver();

        public static IRegistration Register<T>(Func<IResolver, T> factory)
        {
            var registration = new Registration(r => factory(r));
            lock (Registrations)
            {
                Registrations[typeof(T)] = registration;
            }

            return registration;
        }

        public static T Resolve<T>()
        {
            Registration registration;
            lock (Registrations)
            {
                if (!Registrations.TryGetValue(typeof(T), out registration))
                {
                    throw new InvalidOperationException($"{typeof(T).FullName} is not registered.");
                }
            }

            return (T)registration.GetInstance(Resolver);
        }

        public static T TryResolve<T>() where T : class
        {
            lock (Registrations)
            {
                if (!Registrations.ContainsKey(typeof(T)))
                {
                    return null;
                }
            }

            return Resolve<T>();
        }

        private sealed class ContainerResolver : IResolver
        {
            public T Resolve<T>() => FastContainer.Resolve<T>();
        }

        private sealed class Registration : IRegistration
        {
            private readonly Func<IResolver, object> _factory;
            private readonly object _sync = new object();
            private ReuseScope _scope = ReuseScope.None;
            private object _instance;

            public Registration(Func<IResolver, object> factory) => _factory = factory;

            public void ReusedWithin(ReuseScope scope) => _scope = scope;

            public object GetInstance(IResolver resolver)
            {
                if (_scope == ReuseScope.None)
                {
                    return _factory(resolver);
                }

                lock (_sync)
                {
                    return _instance ?? (_instance = _factory(resolver));
                }
            }
        }
    }
}
