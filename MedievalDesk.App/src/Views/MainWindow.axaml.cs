/*
 * Code-behind that only loads the main window's markup.
 */
using Avalonia.Controls;

namespace MedievalDesk.App.Views;

public partial class MainWindow : Window
{
    public MainWindow() => InitializeComponent();
}
