// Stand-in for the package Nancy (1.x): the small container the bootstrapper hands to the application.
using System;
using System.Collections.Generic;

namespace Nancy.TinyIoc
{
    /// <summary>
    /// Unlike TinyIoC, which can build a class by resolving its constructor's arguments and throws
    /// TinyIoCResolutionException, this stub only calls a parameterless constructor and throws
    /// InvalidOperationException.
    /// </summary>
    public class TinyIoCContainer
    {
        private readonly Dictionary<Type, Func<object>> registrations = new Dictionary<Type, Func<object>>();

        public void Register<TRegister, TImplementation>() where TImplementation : TRegister
        {
            object instance = null;
            registrations[typeof(TRegister)] = () => instance ?? (instance = Activator.CreateInstance(typeof(TImplementation)));
        }

        public void Register<TRegister>(TRegister instance)
        {
            registrations[typeof(TRegister)] = () => instance;
        }

        public bool CanResolve<T>()
        {
            return registrations.ContainsKey(typeof(T));
        }

        public T Resolve<T>()
        {
            Func<object> factory;
            if (registrations.TryGetValue(typeof(T), out factory))
            {
                return (T)factory();
            }
            if (!typeof(T).IsAbstract && !typeof(T).IsInterface)
            {
                return (T)Activator.CreateInstance(typeof(T));
            }
            throw new InvalidOperationException("Nothing registered for " + typeof(T).FullName);
        }
    }
}
