/*
 * The application timeline's single-group activity, built without a default display name function.
 */
using Oblatix.CyveTor.Plugins.Activities;

namespace Oblatix.CyveTor.Plugins.Timelines.Applications
{
    public class ApplicationActivity : SingleGroupActivity
    {
    }
}
