/*
 * Produces a string fingerprint of the current device for the licensing code.
 */
namespace MedievalDesk.Core.Licensing;

public interface IDeviceFingerprintService
{
    string Fingerprint();
}
