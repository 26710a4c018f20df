namespace MedievalDesk.Core.Licensing;

/// <summary>Local persistence of the raw activation token (DPAPI-encrypted at rest).</summary>
public interface ILicenseStore
{
    /// <summary>
    /// Reads the stored token back from disk.
    /// </summary>
    StoredLicense Load();
    void Save(StoredLicense license);
    void Clear();
}
