namespace MedievalDesk.Core.Images;

/// <summary>
/// File storage for collection images, kept under the data directory.
/// </summary>
public interface IImageStorage
{
    /// <summary>
    /// Copies the image into the collection image store and reads its pixel size.
    /// Returns the path relative to the data directory (e.g. "images/collection/ab/file.jpg").
    /// Works without any UI dependency.
    /// </summary>
    Task<StoredImage> SaveCollectionImageAsync(string sourcePath, CancellationToken ct = default);

    /// <summary>Deletes a stored image; ignores missing files and paths outside our store.</summary>
    void DeleteIfExists(string localPath);
}
