/*
 * Starts the desktop app. It builds the services over the default data folder and starts the
 * licence engine. It then opens the catalogue as the first screen and shows the main window bound
 * to the shell view model.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using MedievalDesk.App.Services;
using MedievalDesk.App.ViewModels;
using MedievalDesk.App.Views;
using MedievalDesk.Core.Licensing;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.App;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var sp = Composition.Create(Composition.DefaultDataDir);
            // This call is not awaited, so the window opens without waiting for the licence engine
            // to finish initializing.
            _ = sp.GetRequiredService<ILicenseEngine>().InitializeAsync();
            var main = sp.GetRequiredService<MainWindowViewModel>();
            // The navigation history is still empty here, so nothing is pushed and Back on this
            // first screen does nothing.
            sp.GetRequiredService<NavigationService>().Navigate(sp.GetRequiredService<CatalogueViewModel>());
            desktop.MainWindow = new MainWindow { DataContext = main };
        }
        base.OnFrameworkInitializationCompleted();
    }
}
