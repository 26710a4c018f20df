/*
 * Exposes the shared navigation and notification services for the main window to bind to, and
 * offers one command per section. Each command resolves that section's view model from the service
 * provider and navigates to it. The title joins the product name and version.
 */
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.App.Services;
using MedievalDesk.Core;
using Microsoft.Extensions.DependencyInjection;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// The main window: the navigation bar, the current screen and the notification line.
/// </summary>
public partial class MainWindowViewModel : ViewModelBase
{
    private readonly IServiceProvider _sp;

    public MainWindowViewModel(NavigationService navigation, NotificationService notifications, IServiceProvider sp)
    {
        Navigation = navigation;
        Notifications = notifications;
        _sp = sp;
    }

    public string Title => $"{AppInfo.ProductName} {AppInfo.Version}";
    public NavigationService Navigation { get; }
    public NotificationService Notifications { get; }

    /// <summary>
    /// The container is asked again on every click, so whether a section keeps its state between
    /// visits depends on how its view model is registered.
    /// </summary>
    [RelayCommand]
    private void ShowCatalogue() => Navigation.Navigate(_sp.GetRequiredService<CatalogueViewModel>());

    [RelayCommand]
    private void ShowCollection() => Navigation.Navigate(_sp.GetRequiredService<CollectionViewModel>());

    [RelayCommand]
    private void ShowExchanges() => Navigation.Navigate(_sp.GetRequiredService<ExchangesViewModel>());

    [RelayCommand]
    private void ShowStatistics() => Navigation.Navigate(_sp.GetRequiredService<StatisticsViewModel>());

    [RelayCommand]
    private void ShowSettings() => Navigation.Navigate(_sp.GetRequiredService<SettingsViewModel>());
}
