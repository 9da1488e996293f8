/*
 * Declares a class marked with the Plugin attribute whose only member is a read-only Autofac
 * container field, with no constructor or methods.
 */
using Autofac;
using AutoMapper;
using Oblatix.CyveTor.Client.Main.Plugins;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Common;
using Oblatix.CyveTor.Common.Timelines;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Plugins;
using Oblatix.CyveTor.Client.Plugins.Tags.Commands;
using Oblatix.CyveTor.Shared.ObjectBuilding;

namespace ClientPlugins.Core
{
    [Plugin]
    public class AutoTagLoaderPlugin
    {
        private readonly IContainer _container;
    }
}
