using System.Security.Cryptography;
using System.Text;
using MedievalDesk.Core.Licensing;

namespace MedievalDesk.Services.Licensing;

/// <summary>
/// A hash of the machine and user names, the same at every start on this device.
/// </summary>
public class DeviceFingerprintService : IDeviceFingerprintService
{
    public string Fingerprint()
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{Environment.MachineName}|{Environment.UserName}")));
}
