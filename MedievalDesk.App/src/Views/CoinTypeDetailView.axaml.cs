/*
 * Code-behind that only loads the coin type detail screen's markup.
 */
using Avalonia.Controls;

namespace MedievalDesk.App.Views;

public partial class CoinTypeDetailView : UserControl
{
    public CoinTypeDetailView() => InitializeComponent();
}
