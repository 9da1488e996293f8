/*
 * Checks what two plug-in assemblies register when PluginHostFixture.Load loads them into a client
 * container with no data directory. The container is a field initializer, and xUnit makes a new
 * class instance for each fact, so every fact gets its own freshly loaded container. The facts
 * read the timeline-type, source-type, command and toolbar registries. They then use
 * ITimelineFactory and ITimelineEntityFactory to build timelines and entities and check the
 * display names the plug-ins give them.
 */
using System.Linq;
using ClientPlugins.Core;
using CommonPlugins.Core;
using Oblatix.CyveTor.Client.ActivityTimelines;
using Oblatix.CyveTor.Client.Main.Plugins;
using Oblatix.CyveTor.Client.Plugins;
using Oblatix.CyveTor.Client.Plugins.Default.Commands;
using Oblatix.CyveTor.Client.Plugins.Tags;
using Oblatix.CyveTor.Client.Plugins.Tags.Commands;
using Oblatix.CyveTor.Common.Core;
using Oblatix.CyveTor.Plugins;
using Oblatix.CyveTor.Plugins.Activities;
using Oblatix.CyveTor.Plugins.Groups;
using Oblatix.CyveTor.Plugins.Timelines;
using Oblatix.CyveTor.Plugins.Timelines.ComputerUsage;
using Oblatix.CyveTor.Plugins.Timelines.Documents;
using Oblatix.CyveTor.Plugins.Timelines.Tags;
using Oblatix.CyveTor.Shared.Ioc;
using Oblatix.CyveTor.Shared.Tags.Labels;
using Xunit;

namespace CyveTor.Tests.Plugins
{
    public class CorePluginsTests
    {
        /// <summary>
        /// A null data directory makes Load put the plug-in folder under the system temp path.
        /// </summary>
        private readonly ServiceContainer _container = PluginHostFixture.Load(null, typeof(TagTimelinePlugin).Assembly, typeof(LocalSourcePlugin).Assembly);

        [Fact]
        public void LoaderBuildsTheCorePluginsAndTheirRegistrationsAreSeen()
        {
            var timelineTypes = _container.GetInstance<TimelineTypeRegistry>();
            // Eight timeline types is the total after both assemblies have loaded, not the count
            // from one assembly.
            Assert.Equal(8, timelineTypes.TimelineTypes.Count);
            var tags = timelineTypes.GetTimelineType("CyveTor/Tags");
            // Tags timelines are expected to allow several groups per activity, to be editable and
            // not to be a drag-and-drop source.
            Assert.True(tags.ActivityCanHaveMultipleGroups && tags.IsEditable && !tags.IsDragDropSource);
            Assert.Equal(new[] { typeof(TagActivity), typeof(TagGroup) }, timelineTypes.GetEntityTypes("CyveTor/Tags"));

            var sourceTypes = _container.GetInstance<SourceTypeRegistry>();
            // Single asserts that exactly one source type is registered.
            Assert.Equal(LocalSourcePlugin.SourceTypeName, sourceTypes.SourceTypes.Single().Name);
            // The local source's day-view loader and updater are expected to be the same object.
            Assert.Same(sourceTypes.DayViewLoaders[LocalSourcePlugin.SourceTypeName], sourceTypes.DayViewUpdaters[LocalSourcePlugin.SourceTypeName]);

            var commands = _container.GetInstance<DayCommandRegistry>();
            // Only the first two item commands are checked, and in this order.
            Assert.Equal(new[] { typeof(EditCommand), typeof(SetBillableLabelDetailsCommand) }, commands.GetCommands(TimelineCommandLocation.Item).Take(2));
            Assert.Equal(typeof(DeleteFolderCommand), commands.GetCommands(TimelineCommandLocation.SummaryItem).Last());
            // Item2 of the first toolbar entry is the view-model type.
            Assert.Equal(typeof(AddTagViewModel), _container.GetInstance<DayToolbarRegistry>().GetItems().First().Item2);
        }

        [Fact]
        public void EntityFactoryBuildsTheTimelineTypesEntitiesAndPlainGroupsWhereNoneIsRegistered()
        {
            // The PhoneCalls display name is expected to equal the part of the key after the last
            // slash.
            var timeline = _container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, "CyveTor/PhoneCalls");
            var entities = _container.GetInstance<ITimelineEntityFactory>();

            // The PhoneCalls type is expected to make single-group activities. A Group is expected
            // to be built even without a registered group type, bound to the timeline it was made
            // for.
            Assert.IsType<SingleGroupActivity>(entities.Create<Activity>(timeline));
            Assert.Same(timeline, entities.Create<Group>(timeline).Timeline);
            Assert.Equal("PhoneCalls", timeline.DisplayName);
            // Making the timeline from an unknown key does not throw. Only asking that timeline
            // for an Activity throws InvalidOperationException.
            Assert.Throws<System.InvalidOperationException>(() => entities.Create<Activity>(_container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, "Unknown")));
        }

        [Fact]
        public void ComputerUsageNamesComeFromTheGroupKeyUnlessTheGroupHasItsOwnName()
        {
            var timeline = _container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, "CyveTor/ComputerUsage");
            var entities = _container.GetInstance<ITimelineEntityFactory>();
            var away = entities.Create<Group>(timeline);
            // The Away key is stored as its hash. The display name is then expected as the
            // resource-style text shown below, not the hash.
            away.Key = ComputerUsageKeys.GetKeyHash(ComputerUsageKeys.Away);
            var other = entities.Create<Group>(timeline);
            other.Key = "Meeting";
            var activity = entities.Create<Activity>(timeline);
            activity.Group = away;

            Assert.Equal("CyveTor.ComputerUsage.Away", away.DisplayName);
            Assert.Equal("CyveTor.ComputerUsage.Away", activity.DisplayName);
            // A key that is not one of the usage hashes is shown as it is.
            Assert.Equal("Meeting", other.DisplayName);

            // Once the group has its own name, the group shows that name, but the activity's
            // display name is expected to be an empty string rather than the group's name.
            away.DisplayName = "Coffee";
            Assert.Equal("Coffee", away.DisplayName);
            Assert.Equal(string.Empty, activity.DisplayName);
        }

        [Fact]
        public void DocumentFoldersOfTheirOwnKeysAreTranslatedAndOthersHaveNoDefaultName()
        {
            var timeline = _container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, "CyveTor/Documents");
            var entities = _container.GetInstance<ITimelineEntityFactory>();
            var files = entities.Create<Oblatix.CyveTor.Plugins.Folders.Folder>(timeline);
            // A folder whose key is the hash of the Files key is expected to get that key's
            // resource-style name.
            files.Key = DocumentFolderKeys.GetKeyHash(DocumentFolderKeys.Files);
            var other = entities.Create<Oblatix.CyveTor.Plugins.Folders.Folder>(timeline);
            other.Key = "Projects";

            Assert.Equal("CyveTor.Documents.Files", files.DisplayName);
            // A folder with any other key is expected to have a null DisplayName.
            Assert.Null(other.DisplayName);
        }

        [Fact]
        public void TagActivityIsNamedAfterItsTagsWithoutLabels()
        {
            var timeline = _container.GetInstance<ITimelineFactory>().Create(Timeline.CurrentSchemaVersion, "CyveTor/Tags");
            var entities = _container.GetInstance<ITimelineEntityFactory>();
            var activity = entities.Create<Activity>(timeline);
            // The groups are built in order, with the billable label second.
            activity.GroupList = new Oblatix.CyveTor.Plugins.GroupLists.GroupList
            {
                Groups = new[] { "Project", TagLabels.Billable, "Design" }.Select(key => { var g = entities.Create<Group>(timeline); g.DisplayKey = key; return g; }).ToArray()
            };

            // The label is left out and the other tags are joined with ", " in their list order.
            Assert.Equal("Project, Design", activity.DisplayName);
        }
    }
}
