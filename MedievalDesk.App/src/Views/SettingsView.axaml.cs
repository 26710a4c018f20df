/*
 * Code-behind that only loads the settings screen's markup.
 */
using Avalonia.Controls;

namespace MedievalDesk.App.Views;

public partial class SettingsView : UserControl
{
    public SettingsView() => InitializeComponent();
}
