// Stand-in for the maker's licence token verifier: the maker's pinned public key can't be had, so
// no token verifies.
using MedievalDesk.Core.Licensing;

namespace MedievalDesk.Stubs.Licensing;

/// <summary>
/// Verifies no token and reads none.
/// </summary>
public class LicenseTokenVerifier : ILicenseTokenVerifier
{
    public LicenseToken? Verify(string rawToken) => null;

    public LicenseToken? Peek(string rawToken) => null;
}
