namespace MedievalDesk.Core.Licensing;

/// <summary>
/// Takes the public key as a parameter so verification needs no network access.
/// </summary>
public interface ISignatureVerifier
{
    /// <summary>Verifies an Ed25519 signature against the embedded (pinned) public key.</summary>
    bool Verify(byte[] data, byte[] signature, byte[] publicKey);
}
