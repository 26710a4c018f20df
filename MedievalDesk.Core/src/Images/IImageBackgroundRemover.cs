/*
 * Removes an image's background and returns the path of a temporary result.
 */
namespace MedievalDesk.Core.Images;

public interface IImageBackgroundRemover
{
    string RemoveBackgroundToTemp(string sourcePath);
}
