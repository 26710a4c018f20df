/*
 * Avalonia user control whose constructor only loads its paired markup layout.
 */
using Avalonia.Controls;

namespace MedievalDesk.App.Views;

public partial class CoinTypeEditView : UserControl
{
    public CoinTypeEditView()
    {
        InitializeComponent();
    }
}
