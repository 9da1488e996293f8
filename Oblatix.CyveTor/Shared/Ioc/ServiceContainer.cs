/*
 * The constructor registers the object itself under its three interfaces, exposes the container,
 * lets a caller add registrations, and only then builds the container. Later registrations go
 * through Update, which holds a lock so two calls cannot change the container at once. Build makes
 * a fresh object of any type in a child scope, with typed constructor arguments.
 */
using System;
using System.Linq;
using Autofac;
using Autofac.Core;
using Autofac.Features.ResolveAnything;
using Oblatix.CyveTor.Shared.ObjectBuilding;
using Oblatix.CyveTor.Shared.Plugins;

namespace Oblatix.CyveTor.Shared.Ioc
{
    /// <summary>
    /// The registry, locator and object builder of the program, all over one Autofac container.
    /// Registrations made after the container is built are added to it with <see cref="ContainerBuilder.Update(IContainer)"/>.
    /// </summary>
    public class ServiceContainer : IServiceRegistry, IServiceLocator, IObjectBuilder
    {
        private readonly object _syncRoot = new object();

        public ServiceContainer(Action<ContainerBuilder> configure = null)
        {
            var builder = new ContainerBuilder();
            // Lets concrete classes be resolved without a registration of their own.
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource());
            // ExternallyOwned keeps the container from disposing this object when the container
            // itself is disposed.
            builder.RegisterInstance(this).As<IServiceRegistry>().As<IServiceLocator>().As<IObjectBuilder>().ExternallyOwned();
            // A lambda is needed because Container is not yet set here; it is read only when
            // IContainer is resolved.
            builder.Register(_ => Container).As<IContainer>().ExternallyOwned();
            configure?.Invoke(builder);
            Container = builder.Build();
        }

        public IContainer Container { get; }

        public void RegisterInstance<T>() where T : class
        {
            Update(builder => builder.RegisterType<T>().AsSelf().SingleInstance());
        }

        public void RegisterInstance<T>(T instance) where T : class
        {
            Update(builder => builder.RegisterInstance(instance).As<T>().ExternallyOwned());
        }

        public T GetInstance<T>() where T : class
        {
            return Container.Resolve<T>();
        }

        public T Build<T>(params ConstructorParameter[] parameters) where T : class
        {
            return (T)Build(typeof(T), parameters);
        }

        public object Build(Type type, params ConstructorParameter[] parameters)
        {
            // Registering the type again in the child scope overrides any root registration, so
            // every Build gives a new object even for a type registered as a single instance;
            // ExternallyOwned keeps the scope from disposing it.
            var scope = Container.BeginLifetimeScope(builder => builder.RegisterType(type).ExternallyOwned());
            // Each ConstructorParameter becomes an Autofac TypedParameter, matched to a
            // constructor parameter by its type; the other parameters come from the container.
            return scope.Resolve(type, parameters.Select(p => (Parameter)new TypedParameter(p.Type, p.Value)));
        }

        private void Update(Action<ContainerBuilder> register)
        {
            lock (_syncRoot)
            {
                var builder = new ContainerBuilder();
                register(builder);
#pragma warning disable 618
                // Warning 618 is the compiler's warning for an obsolete member, which this call
                // raises.
                builder.Update(Container);
#pragma warning restore 618
            }
        }
    }
}
