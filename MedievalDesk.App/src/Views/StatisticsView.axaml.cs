/*
 * Code-behind that only loads the statistics screen's markup.
 */
using Avalonia.Controls;

namespace MedievalDesk.App.Views;

public partial class StatisticsView : UserControl
{
    public StatisticsView() => InitializeComponent();
}
