/*
 * Compile-time constants naming the product, its version and the update manifest address.
 */
namespace MedievalDesk.Core;

public static class AppInfo
{
    public const string ProductName = "MedievalDesk";
    public const string Version = "0.2.3";
    public const string UpdateEndpoint = "https://updates.medievaldesk.example/installers/manifests/MedievalDesk-latest.json";
}
