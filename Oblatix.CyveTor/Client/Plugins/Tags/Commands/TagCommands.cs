// The day view's tag commands; see DefaultCommands.cs.
namespace Oblatix.CyveTor.Client.Plugins.Tags.Commands
{
    /// <summary>
    /// Like every command type declared below, this one has no members; it carries no state or
    /// behavior, only a type of its own.
    /// </summary>
    public class ShowTagEditorCommand { }

    public class AddTagCommand { }

    public class PasteCommand { }

    public class OpenCommand { }

    public class EditCommand { }

    public class DeleteCommand { }

    public class ChangeAllInstancesTagParentDetailsCommand { }

    public class FocusRelatedActivityCommand { }

    public class SetBillableLabelDetailsCommand { }

    public class ClearBillableLabelDetailsCommand { }

    public class ToggleBillableLabelHotkeyCommand { }

    public class ChangeTagListColorDetailsCommand { }

    public class RenameTagListDetailsCommand { }

    public class UpdateTagCommand { }

    public class EditTagGroupCommand { }

    public class TagGroupCommand { }

    /// <summary>
    /// The Details and Summary variants are separate empty types, so code that works with them can
    /// tell them apart by type alone.
    /// </summary>
    public class ChangeAllInstancesTagParentSummaryCommand { }

    public class SetBillableLabelSummaryCommand { }

    public class ClearBillableLabelSummaryCommand { }

    public class ChangeTagListColorSummaryCommand { }

    public class RenameTagListSummaryCommand { }
}
