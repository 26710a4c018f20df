/*
 * Code-behind that only loads the coin editor screen's markup.
 */
using Avalonia.Controls;

namespace MedievalDesk.App.Views;

public partial class CollectionCoinEditView : UserControl
{
    public CollectionCoinEditView() => InitializeComponent();
}
