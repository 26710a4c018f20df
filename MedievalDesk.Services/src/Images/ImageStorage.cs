/*
 * Copies picture files into the data folder under random names and removes those copies again.
 * SaveCollectionImageAsync reads the whole file, has SkiaSharp confirm it decodes, writes the same
 * bytes and returns the path relative to the data folder with the picture's size. DeleteIfExists
 * takes such a relative path back.
 */
using MedievalDesk.Core.Images;
using SkiaSharp;

namespace MedievalDesk.Services.Images;

/// <summary>
/// Keeps collection pictures under images/collection/xx/ in the data folder.
/// </summary>
public class ImageStorage : IImageStorage
{
    private readonly string _dataDir;
    private readonly string _storeRoot;

    public ImageStorage(string dataDir)
    {
        _dataDir = Path.GetFullPath(dataDir);
        // The trailing separator stops the prefix test in DeleteIfExists from matching a sibling
        // folder such as collection2.
        _storeRoot = Path.Combine(_dataDir, "images", "collection") + Path.DirectorySeparatorChar;
    }

    /// <summary>
    /// Throws InvalidDataException when the file is not a picture.
    /// </summary>
    public async Task<StoredImage> SaveCollectionImageAsync(string sourcePath, CancellationToken ct = default)
    {
        var bytes = await File.ReadAllBytesAsync(sourcePath, ct);
        using var codec = SKCodec.Create(new MemoryStream(bytes))
            ?? throw new InvalidDataException($"Not a picture: {sourcePath}");
        var name = Guid.NewGuid().ToString("N");
        // The subfolder is the first two hex digits of the GUID name, and the extension is
        // lower-cased, so a Photo.PNG source is stored as .png.
        var relative = $"images/collection/{name[..2]}/{name}{Path.GetExtension(sourcePath).ToLowerInvariant()}";
        var target = Path.Combine(_dataDir, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
        await File.WriteAllBytesAsync(target, bytes, ct);
        return new StoredImage(relative, codec.Info.Width, codec.Info.Height);
    }

    public void DeleteIfExists(string localPath)
    {
        if (string.IsNullOrWhiteSpace(localPath)) return;
        var full = Path.GetFullPath(Path.Combine(_dataDir, localPath));
        // A path such as ../license.dat resolves outside the store root and is left alone.
        if (full.StartsWith(_storeRoot, StringComparison.Ordinal) && File.Exists(full)) File.Delete(full);
    }
}
