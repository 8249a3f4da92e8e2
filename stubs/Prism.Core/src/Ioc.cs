// Stand-in for Prism.Core (Prism 8): container abstractions and the container locator.
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Prism 8's IContainerProvider also declares CreateScope and CurrentScope for scoped
    /// resolution, but this stub offers only the three Resolve overloads.
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);

        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    /// <summary>
    /// Prism 8's registry also has factory-based registrations and RegisterMany overloads, which
    /// this stub lacks.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterInstance(Type type, object instance, string name);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterSingleton(Type from, Type to, string name);

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);

        IContainerRegistry RegisterScoped(Type from, Type to);

        bool IsRegistered(Type type);

        bool IsRegistered(Type type, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        void FinalizeExtension();
    }

    public static class ContainerLocator
    {
        private static Lazy<IContainerExtension> _lazyContainer;
        private static IContainerExtension _current;

        public static IContainerExtension Current => _current ??= _lazyContainer?.Value;

        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(Func<IContainerExtension> factory)
        {
            if (_current == null)
            {
                _lazyContainer = new Lazy<IContainerExtension>(factory);
            }
        }

        public static void ResetContainer()
        {
            _current = null;
            _lazyContainer = null;
        }
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);

        public static T Resolve<T>(this IContainerProvider provider, params (Type Type, object Instance)[] parameters) => (T)provider.Resolve(typeof(T), parameters);
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance) => registry.RegisterInstance(typeof(TInterface), instance);

        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance, string name) => registry.RegisterInstance(typeof(TInterface), instance, name);

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo), name);

        public static IContainerRegistry Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo), name);

        public static IContainerRegistry RegisterScoped<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterScoped(typeof(TFrom), typeof(TTo));

        public static bool IsRegistered<T>(this IContainerRegistry registry) => registry.IsRegistered(typeof(T));

        public static bool IsRegistered<T>(this IContainerRegistry registry, string name) => registry.IsRegistered(typeof(T), name);
    }
}
