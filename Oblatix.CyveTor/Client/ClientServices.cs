/*
 * Builds the client's dependency container with Autofac. The settings are registered as the given
 * instance, and every other service as a single shared instance per container. Some registries are
 * exposed under their own type as well as their interfaces, so callers get the same object
 * whichever type they ask for. Timeline-change events from the hub are also offered as an
 * observable sequence.
 */
using System;
using System.Reactive.Linq;
using Autofac;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Main.Plugins;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Common.Servers.Repositories;
using Oblatix.CyveTor.Common.TagSources;
using Oblatix.CyveTor.Common.Timelines;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.Plugins.ServiceProviders.Manager;

namespace Oblatix.CyveTor.Client
{
    /// <summary>
    /// The services that the client offers its plug-ins, in one container.
    /// </summary>
    public static class ClientServices
    {
        public static ServiceContainer CreateContainer(GlobalAppSettings globalAppSettings)
        {
            return new ServiceContainer(builder =>
            {
                builder.RegisterInstance(globalAppSettings);
                builder.RegisterType<Translator>().As<ITranslator>().SingleInstance();
                // One registration serves several types, so under SingleInstance the same
                // TimelineTypeRegistry object is returned for its own type and for all three
                // interfaces.
                builder.RegisterType<TimelineTypeRegistry>().AsSelf().As<ITimelineTypeRegistry>().As<ITimelineFactory>().As<ITimelineEntityFactory>().SingleInstance();
                builder.RegisterType<SourceTypeRegistry>().AsSelf().As<ISourceTypeRegistry>().SingleInstance();
                builder.RegisterType<DayCommandRegistry>().AsSelf().As<IDayCommandRegistry>().SingleInstance();
                builder.RegisterType<DayToolbarRegistry>().AsSelf().As<IDayToolbarRegistry>().SingleInstance();
                builder.RegisterType<PasswordProtector>().As<IPE>().SingleInstance();
                builder.RegisterType<EventHub>().As<IEventHub>().SingleInstance();
                // The observable itself is a singleton, but each subscription to it makes its own
                // hub subscription.
                builder.Register(c => ObserveEvents<TimelineChangesAddedEvent>(c.Resolve<IEventHub>())).SingleInstance();
                builder.RegisterType<ViewTimelineCache>().As<IViewTimelineCache>().SingleInstance();
                builder.RegisterType<TagSourceCache>().AsSelf().As<ITagSourceCache>().SingleInstance();
                builder.RegisterType<TagSourceService>().SingleInstance();
            });
        }

        private static IObservable<T> ObserveEvents<T>(IEventHub eventHub)
        {
            // Only OnNext is forwarded, so subscribers never see errors or completion; disposing a
            // subscription ends the hub subscription through what Subscribe returned.
            return Observable.Create<T>(observer => eventHub.Subscribe<T>(observer.OnNext));
        }
    }
}
