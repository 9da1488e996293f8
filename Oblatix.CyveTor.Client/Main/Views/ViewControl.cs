using System.Windows.Controls;

namespace Oblatix.CyveTor.Client.Main.Views
{
    /// <summary>
    /// The base of the client's views; a view's data context is its view model.
    /// </summary>
    public class ViewControl : UserControl
    {
    }
}
