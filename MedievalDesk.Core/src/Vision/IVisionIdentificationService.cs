namespace MedievalDesk.Core.Vision;

/// <summary>
/// Optional provider-agnostic Vision-Identifizierung (OpenAI/Claude). Die Projektidee ist
/// offline-first: die Cloud ist <em>optional</em>; die lokale Erkennung ist der Standardpfad.
/// <see cref="IsConfigured"/> ist false ohne gespeicherten Schlüssel — dann keinerlei Cloud-Versuch.
/// </summary>
public interface IVisionIdentificationService
{
    /// <summary>
    /// When false, IdentifyAsync is not meant to contact any cloud service.
    /// </summary>
    bool IsConfigured { get; }
    /// <summary>
    /// Provider name shown in the UI.
    /// </summary>
    string ProviderLabel { get; }
    Task<VisionResult> IdentifyAsync(string obverseImagePath, string reverseImagePath, CancellationToken ct = default);
}
