using System;
using System.Windows;
using Oblatix.CyveTor.Common.Localization;

namespace Oblatix.CyveTor.Client.Views
{
    public static class ViewHelper
    {
        /// <summary>Tells the user of the error in a message box over the given window.</summary>
        public static void ShowError(Window owner, Exception error)
        {
            MessageBox.Show(owner, error.Message, Translation.Current["Error"], MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
