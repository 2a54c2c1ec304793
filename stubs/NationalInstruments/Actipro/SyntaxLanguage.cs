// Stand-in for the host framework (ActiproSoftware.Text.Implementation): syntax language and its services.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.Text.Implementation
{
    /// <summary>A language: a key and the services registered on it by type.</summary>
    public class SyntaxLanguage
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public SyntaxLanguage(string key)
        {
            Key = key;
        }

        public string Key { get; }

        /// <summary>Registers a service under the type T, replacing any service held under T.</summary>
        public void RegisterService<T>(T service)
            where T : class
        {
            _services[typeof(T)] = service;
        }

        /// <summary>Gets the service registered under T, else the first one that is a T, else null.</summary>
        public T GetService<T>()
            where T : class
        {
            return _services.TryGetValue(typeof(T), out object service) ? (T)service : GetServices<T>().FirstOrDefault();
        }

        /// <summary>Gets every registered service that is a T, in registration order.</summary>
        public IEnumerable<T> GetServices<T>()
            where T : class
        {
            return _services.Values.OfType<T>().ToList();
        }
    }
}
