// Stand-in for DryIoc 4: a container that resolves by constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    public interface IScopeContext
    {
    }

    public interface IReuse
    {
    }

    public static class Reuse
    {
        public static readonly IReuse Transient = new ReuseKind();
        public static readonly IReuse Singleton = new ReuseKind();
        public static readonly IReuse Scoped = new ReuseKind();

        private sealed class ReuseKind : IReuse
        {
        }
    }

    public sealed class Rules
    {
        public static readonly Rules Default = new Rules(false);

        private Rules(bool concreteTypeDynamicRegistrations)
        {
            ConcreteTypeDynamicRegistrations = concreteTypeDynamicRegistrations;
        }

        public bool ConcreteTypeDynamicRegistrations { get; }

        public Rules WithConcreteTypeDynamicRegistrations() => new Rules(true);
    }

    public sealed class ContainerException : InvalidOperationException
    {
        public ContainerException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public sealed class Container : IDisposable
    {
        private readonly object _sync = new object();
        private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();
        private readonly Dictionary<Type, Registration> _dynamic = new Dictionary<Type, Registration>();

        public Container(Rules rules, IScopeContext scopeContext)
        {
            // scopeContext is ignored here, whereas DryIoc uses it to hold the ambient current
            // scope.
            Rules = rules ?? Rules.Default;
        }

        public Rules Rules { get; }

        public void Register(Type serviceType, Type implementationType, IReuse reuse = null, object serviceKey = null)
        {
            if (implementationType.IsAbstract || implementationType.IsInterface)
            {
                throw new ContainerException($"Unable to register abstract {implementationType} for {serviceType}.");
            }

            Set(serviceType, serviceKey, new Registration(implementationType, reuse ?? Reuse.Transient, null));
        }

        public void RegisterInstance(Type serviceType, object instance, object serviceKey = null)
        {
            Set(serviceType, serviceKey, new Registration(instance.GetType(), Reuse.Singleton, instance));
        }

        public bool IsRegistered(Type serviceType, object serviceKey = null)
        {
            lock (_sync)
            {
                return _registrations.ContainsKey((serviceType, serviceKey?.ToString()));
            }
        }

        public object Resolve(Type serviceType, object serviceKey = null, params (Type Type, object Instance)[] overrides)
        {
            Registration registration = Find(serviceType, serviceKey?.ToString());
            if (registration == null)
            {
                throw new ContainerException(serviceKey == null
                    ? $"Unable to resolve {serviceType}: it is not registered."
                    : $"Unable to resolve {serviceType} with key \"{serviceKey}\": it is not registered.");
            }

            return Produce(registration, overrides, new Stack<Type>());
        }

        public void Dispose()
        {
            lock (_sync)
            {
                foreach (IDisposable disposable in _registrations.Values.Select(r => r.Instance).OfType<IDisposable>().Where(d => d != this).Distinct())
                {
                    disposable.Dispose();
                }
            }
        }

        private void Set(Type serviceType, object serviceKey, Registration registration)
        {
            lock (_sync)
            {
                // Keys are matched by their ToString text, so the keys 1 and "1" name the same
                // registration here, unlike DryIoc, which compares service keys with Equals.
                _registrations[(serviceType, serviceKey?.ToString())] = registration;
            }
        }

        private Registration Find(Type serviceType, string key)
        {
            lock (_sync)
            {
                if (_registrations.TryGetValue((serviceType, key), out Registration registration))
                {
                    return registration;
                }

                if (key != null || !Rules.ConcreteTypeDynamicRegistrations || serviceType.IsAbstract || serviceType.IsInterface
                    || serviceType.IsValueType || serviceType == typeof(string) || serviceType == typeof(object) || serviceType.IsGenericTypeDefinition)
                {
                    return null;
                }

                if (!_dynamic.TryGetValue(serviceType, out registration))
                {
                    registration = new Registration(serviceType, Reuse.Transient, null);
                    _dynamic[serviceType] = registration;
                }

                return registration;
            }
        }

        private object Produce(Registration registration, (Type Type, object Instance)[] overrides, Stack<Type> path)
        {
            if (registration.Reuse == Reuse.Transient)
            {
                return Create(registration, overrides, path);
            }

            // Every reuse other than Transient, Scoped included, caches one instance per
            // registration for the container's life. DryIoc instead keeps one scoped instance per
            // open scope and throws when no scope is open.
            lock (registration)
            {
                return registration.Instance ??= Create(registration, overrides, path);
            }
        }

        private object Create(Registration registration, (Type Type, object Instance)[] overrides, Stack<Type> path)
        {
            Type type = registration.ImplementationType;
            if (path.Contains(type))
            {
                throw new ContainerException($"Recursive dependency detected when resolving {type}.");
            }

            path.Push(type);
            try
            {
                ConstructorInfo constructor = SelectConstructor(type, overrides);
                object[] arguments = constructor.GetParameters().Select(p => Argument(p, overrides, path)).ToArray();
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException exception)
                {
                    throw new ContainerException($"Constructor of {type} threw: {exception.InnerException?.Message}", exception.InnerException);
                }
            }
            finally
            {
                path.Pop();
            }
        }

        private ConstructorInfo SelectConstructor(Type type, (Type Type, object Instance)[] overrides)
        {
            // The public constructor with the most parameters that can all be supplied wins, so a
            // type with several constructors still resolves here. DryIoc by default throws for a
            // type with more than one public constructor.
            ConstructorInfo[] constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToArray();
            ConstructorInfo constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanSupply(p, overrides)));
            return constructor ?? throw new ContainerException(constructors.Length == 0
                ? $"Unable to resolve {type}: it has no public constructor."
                : $"Unable to resolve {type}: no constructor has only resolvable arguments ({Describe(constructors[0], overrides)}).");
        }

        private string Describe(ConstructorInfo constructor, (Type Type, object Instance)[] overrides)
        {
            return string.Join(", ", constructor.GetParameters().Where(p => !CanSupply(p, overrides)).Select(p => $"{p.ParameterType.Name} {p.Name} is not registered"));
        }

        private bool CanSupply(ParameterInfo parameter, (Type Type, object Instance)[] overrides)
        {
            Type type = parameter.ParameterType;
            return parameter.HasDefaultValue
                || overrides.Any(o => type.IsAssignableFrom(o.Type))
                || IsFunc(type, out Type result) && IsInjectable(result)
                || IsInjectable(type);
        }

        private bool IsInjectable(Type type)
        {
            lock (_sync)
            {
                if (_registrations.ContainsKey((type, null)))
                {
                    return true;
                }
            }

            // Unregistered types whose namespace starts with Xamarin.Forms are never treated as
            // injectable here, while DryIoc has no such namespace rule.
            return type.Namespace?.StartsWith("Xamarin.Forms", StringComparison.Ordinal) != true && Find(type, null) != null;
        }

        private object Argument(ParameterInfo parameter, (Type Type, object Instance)[] overrides, Stack<Type> path)
        {
            Type type = parameter.ParameterType;
            foreach ((Type overrideType, object instance) in overrides)
            {
                if (type.IsAssignableFrom(overrideType))
                {
                    return instance;
                }
            }

            if (IsFunc(type, out Type result) && IsInjectable(result))
            {
                MethodInfo factory = typeof(Container).GetMethod(nameof(CreateFunc), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(result);
                return factory.Invoke(this, null);
            }

            Registration registration = IsInjectable(type) ? Find(type, null) : null;
            return registration == null ? parameter.DefaultValue : Produce(registration, Array.Empty<(Type, object)>(), path);
        }

        private Func<T> CreateFunc<T>() => () => (T)Resolve(typeof(T));

        private static bool IsFunc(Type type, out Type result)
        {
            result = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Func<>) ? type.GetGenericArguments()[0] : null;
            return result != null;
        }

        private sealed class Registration
        {
            public Registration(Type implementationType, IReuse reuse, object instance)
            {
                ImplementationType = implementationType;
                Reuse = reuse;
                Instance = instance;
            }

            public Type ImplementationType { get; }

            public IReuse Reuse { get; }

            public object Instance { get; set; }
        }
    }
}
