// The day view's default commands. The day view is the WPF client window, which is not part of this repository:
// here the commands only exist so that plug-ins can register them in their places.
namespace Oblatix.CyveTor.Client.Plugins.Default.Commands
{
    public class CopyCommand { }

    public class FilterByTitleCommand { }

    public class TagAsCommand { }

    public class ChangeAllInstancesParentDetailsCommand { }

    public class RenameAllInstancesDetailsCommand { }

    public class ChangeColorAllInstancesDetailsCommand { }

    public class AdvancedSearchCommand { }

    public class ChangeAllInstancesParentSummaryCommand { }

    public class ChangeColorAllInstancesSummaryCommand { }

    public class RenameAllInstancesSummaryCommand { }

    public class CopyGroupsCommand { }

    public class FilterByGroupCommand { }

    public class SeparatorCommand { }

    public class AddFolderCommand { }

    public class MoveToFolderCommand { }

    public class RemoveFromFolderCommand { }

    public class DeleteFolderCommand { }
}
