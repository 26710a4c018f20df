/*
 * Shows the licence mode, and activates a licence from the entered e-mail and key, then reports
 * the outcome.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MedievalDesk.App.Services;
using MedievalDesk.Core.Licensing;

namespace MedievalDesk.App.ViewModels;

/// <summary>
/// The licence: its mode, and activation with an e-mail address and a key.
/// </summary>
public partial class SettingsViewModel : ViewModelBase
{
    private readonly ILicenseEngine _license;

    [ObservableProperty] private string _modeLabel = "";
    [ObservableProperty] private string _email = "";
    [ObservableProperty] private string _key = "";
    [ObservableProperty] private string _resultMessage = "";

    public SettingsViewModel(ILicenseEngine license)
    {
        _license = license;
        ModeLabel = L.T("LicenseMode" + license.Mode);
    }

    [RelayCommand]
    private async Task ActivateAsync()
    {
        var result = await _license.ActivateAsync(Email, Key);
        // The mode is read again after activation because it can differ from the one shown; the
        // result's Message is a string-table key, and the failure text is put in front of it when
        // activation did not succeed.
        ModeLabel = L.T("LicenseMode" + _license.Mode);
        ResultMessage = result.Success ? L.T(result.Message) : L.T("LicenseActivationFailed") + " " + L.T(result.Message);
    }
}
