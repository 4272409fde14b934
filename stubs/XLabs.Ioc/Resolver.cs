// Stand-in for XLabs.Ioc (Resolver, IResolver) and XLabs.Ioc.TinyIOC (TinyResolver): the static service locator the app resolves its services through.
using System;

namespace XLabs.Ioc
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;
    }

    public static class Resolver
    {
        static IResolver current;

        public static bool IsSet => current != null;

        public static void SetResolver(IResolver resolver) => current = resolver;

        public static T Resolve<T>() where T : class =>
            (current ?? throw new InvalidOperationException("Resolver.SetResolver was not called")).Resolve<T>();
    }
}

namespace XLabs.Ioc.TinyIOC
{
    public class TinyResolver : IResolver
    {
        readonly TinyIoC.TinyIoCContainer container;

        public TinyResolver(TinyIoC.TinyIoCContainer container) { this.container = container; }

        public T Resolve<T>() where T : class => container.Resolve<T>();
    }
}
