// Stand-in for the TinyIoC container (TinyIoC.TinyIoCContainer) that the Android head fills in SetIoC.
using System;
using System.Collections.Concurrent;

namespace TinyIoC
{
    public sealed class TinyIoCContainer
    {
        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        readonly ConcurrentDictionary<Type, object> instances = new ConcurrentDictionary<Type, object>();

        /// <summary>Registers (or replaces) the single instance served for RegisterType.</summary>
        public void Register<RegisterType>(RegisterType instance) where RegisterType : class =>
            instances[typeof(RegisterType)] = instance ?? throw new ArgumentNullException(nameof(instance));

        public ResolveType Resolve<ResolveType>() where ResolveType : class =>
            instances.TryGetValue(typeof(ResolveType), out var o) ? (ResolveType)o
                : throw new InvalidOperationException("Nothing registered for " + typeof(ResolveType).FullName);
    }
}
