using MedievalDesk.Core.Licensing;

namespace MedievalDesk.Services.Licensing;

/// <summary>
/// Keeps the raw activation token in license.dat in the data folder.
/// </summary>
public class LicenseStore : ILicenseStore
{
    private readonly string _path;
    public LicenseStore(string dataDir) { _path = Path.Combine(dataDir, "license.dat"); }

    public StoredLicense Load()
        => File.Exists(_path) && File.ReadAllText(_path).Trim() is { Length: > 0 } raw ? new StoredLicense(raw) : StoredLicense.Empty;

    public void Save(StoredLicense license) => File.WriteAllText(_path, license.RawToken ?? "");

    public void Clear() => File.Delete(_path);
}
