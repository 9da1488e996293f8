/*
 * Registers tag-related commands for the Background, ItemBackground, Item, Title and SummaryItem
 * locations, plus a toolbar command and a stopwatch toolbar group, all from the constructor. As in
 * DefaultPlugin, each call pairs a command type with a location and often a number, and nothing is
 * stored on the instance.
 */
using Oblatix.CyveTor.Client.Main.Plugins;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Plugins.Tags;
using Oblatix.CyveTor.Client.Plugins.Tags.Commands;
using Oblatix.CyveTor.Client.Views.DayView;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Shared.Plugins;

namespace ClientPlugins.Core
{
    [Plugin]
    public class TagTimelineClientPlugin
    {
        public TagTimelineClientPlugin(IDayCommandRegistry dayCommandRegistry, IDayToolbarRegistry dayToolbarRegistry)
        {
            // These calls pass only a location and use the RegisterCommand form without a number,
            // unlike most other registrations in this constructor.
            dayCommandRegistry.RegisterCommand<ShowTagEditorCommand>(TimelineCommandLocation.Background);
            dayCommandRegistry.RegisterCommand<AddTagCommand>(TimelineCommandLocation.ItemBackground);
            dayCommandRegistry.RegisterCommand<PasteCommand>(TimelineCommandLocation.ItemBackground);
            dayCommandRegistry.RegisterCommand<OpenCommand>(TimelineCommandLocation.Item, 110);
            dayCommandRegistry.RegisterCommand<EditCommand>(TimelineCommandLocation.Item, 0);
            dayCommandRegistry.RegisterCommand<DeleteCommand>(TimelineCommandLocation.Item, 140);
            dayCommandRegistry.RegisterCommand<ChangeAllInstancesTagParentDetailsCommand>(TimelineCommandLocation.Item, 90);
            dayCommandRegistry.RegisterCommand<FocusRelatedActivityCommand>(TimelineCommandLocation.Item, 130);
            // Set and clear billable label take 5 and 6 here and 15 and 16 among the SummaryItem
            // commands, so each pair stays adjacent in value.
            dayCommandRegistry.RegisterCommand<SetBillableLabelDetailsCommand>(TimelineCommandLocation.Item, 5);
            dayCommandRegistry.RegisterCommand<ClearBillableLabelDetailsCommand>(TimelineCommandLocation.Item, 6);
            // This Title registration and UpdateTagCommand omit the number, while the other Title
            // commands in this constructor pass 0.
            dayCommandRegistry.RegisterCommand<ToggleBillableLabelHotkeyCommand>(TimelineCommandLocation.Title);
            dayCommandRegistry.RegisterCommand<ChangeTagListColorDetailsCommand>(TimelineCommandLocation.Title, 0);
            dayCommandRegistry.RegisterCommand<RenameTagListDetailsCommand>(TimelineCommandLocation.Title, 0);
            dayCommandRegistry.RegisterCommand<UpdateTagCommand>(TimelineCommandLocation.Title);

            // RegisterToolbarCommand also takes the string "Tags", unlike the group registrations,
            // which take only a number. Its -100 is the only negative value in these plugins.
            dayToolbarRegistry.RegisterToolbarCommand<AddTagViewModel>("Tags", -100);
            dayToolbarRegistry.RegisterToolbarGroup<StopWatchViewModel>(200);

            // The SummaryItem numbers here (10, 15, 16, 20, 40) all fall below 50, the lowest
            // SummaryItem value DefaultPlugin uses, and the calls are not written in numeric
            // order.
            dayCommandRegistry.RegisterCommand<EditTagGroupCommand>(TimelineCommandLocation.SummaryItem, 10);
            dayCommandRegistry.RegisterCommand<TagGroupCommand>(TimelineCommandLocation.SummaryItem, 20);
            dayCommandRegistry.RegisterCommand<ChangeAllInstancesTagParentSummaryCommand>(TimelineCommandLocation.SummaryItem, 40);
            dayCommandRegistry.RegisterCommand<SetBillableLabelSummaryCommand>(TimelineCommandLocation.SummaryItem, 15);
            dayCommandRegistry.RegisterCommand<ClearBillableLabelSummaryCommand>(TimelineCommandLocation.SummaryItem, 16);
            dayCommandRegistry.RegisterCommand<ChangeTagListColorSummaryCommand>(TimelineCommandLocation.Title, 0);
            dayCommandRegistry.RegisterCommand<RenameTagListSummaryCommand>(TimelineCommandLocation.Title, 0);
        }
    }
}
