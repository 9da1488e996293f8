/*
 * Registers the default day-view commands and one toolbar group, all inside the constructor, so
 * the whole effect happens when the class is instantiated with the two registries. Each command
 * type is paired with a TimelineCommandLocation, here Item, ItemLabel, Title, Search or
 * SummaryItem, together with a number that is passed to the registry. The instance keeps no
 * reference to either registry and holds no state afterwards.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Autofac;
using AutoMapper;
using Oblatix.CyveTor.Client.Main.Plugins;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Plugins.Default.Commands;
using Oblatix.CyveTor.Client.Plugins.TimelineAlerts;
using Oblatix.CyveTor.Client.Plugins.TimelineAlerts.Commands;
using Oblatix.CyveTor.Shared.Plugins;

namespace ClientPlugins.Core
{
    [Plugin]
    public class DefaultPlugin
    {
        /// <summary>
        /// The constructor is the only member, so whatever creates this plugin must supply both
        /// registries.
        /// </summary>
        public DefaultPlugin(IDayCommandRegistry dayCommandRegistry, IDayToolbarRegistry dayToolbarRegistry)
        {
            // The Item commands here use 90, 120 and 140. TagTimelineClientPlugin also registers
            // Item commands in the same range, including DeleteCommand at 140.
            dayCommandRegistry.RegisterCommand<CopyCommand>(TimelineCommandLocation.Item, 120);
            dayCommandRegistry.RegisterCommand<FilterByTitleCommand>(TimelineCommandLocation.Item, 140);
            dayCommandRegistry.RegisterCommand<TagAsCommand>(TimelineCommandLocation.ItemLabel, 0);
            dayCommandRegistry.RegisterCommand<ChangeAllInstancesParentDetailsCommand>(TimelineCommandLocation.Item, 90);
            // All four Title commands in this constructor pass 0, so the number does not tell them
            // apart.
            dayCommandRegistry.RegisterCommand<RenameAllInstancesDetailsCommand>(TimelineCommandLocation.Title, 0);
            dayCommandRegistry.RegisterCommand<ChangeColorAllInstancesDetailsCommand>(TimelineCommandLocation.Title, 0);
            dayCommandRegistry.RegisterCommand<AdvancedSearchCommand>(TimelineCommandLocation.Search, 0);
            // This toolbar group takes 300, while SmartSelectionPlugin and TagTimelineClientPlugin
            // register their groups with 100 and 200.
            dayToolbarRegistry.RegisterToolbarGroup<TimelineAlertsViewModel>(300);
            // The SummaryItem numbers in this class run from 50 to 800, with SeparatorCommand at
            // 500 between the copy and filter entries and the folder entries.
            dayCommandRegistry.RegisterCommand<AddGroupToTimelineAlertsCommand>(TimelineCommandLocation.SummaryItem, 50);
            dayCommandRegistry.RegisterCommand<ChangeAllInstancesParentSummaryCommand>(TimelineCommandLocation.SummaryItem, 100);
            dayCommandRegistry.RegisterCommand<ChangeColorAllInstancesSummaryCommand>(TimelineCommandLocation.Title, 0);
            dayCommandRegistry.RegisterCommand<RenameAllInstancesSummaryCommand>(TimelineCommandLocation.Title, 0);
            dayCommandRegistry.RegisterCommand<CopyGroupsCommand>(TimelineCommandLocation.SummaryItem, 300);
            dayCommandRegistry.RegisterCommand<FilterByGroupCommand>(TimelineCommandLocation.SummaryItem, 400);
            dayCommandRegistry.RegisterCommand<SeparatorCommand>(TimelineCommandLocation.SummaryItem, 500);
            dayCommandRegistry.RegisterCommand<AddFolderCommand>(TimelineCommandLocation.SummaryItem, 595);
            dayCommandRegistry.RegisterCommand<MoveToFolderCommand>(TimelineCommandLocation.SummaryItem, 600);
            dayCommandRegistry.RegisterCommand<RemoveFromFolderCommand>(TimelineCommandLocation.SummaryItem, 700);
            dayCommandRegistry.RegisterCommand<DeleteFolderCommand>(TimelineCommandLocation.SummaryItem, 800);
        }
    }
}
