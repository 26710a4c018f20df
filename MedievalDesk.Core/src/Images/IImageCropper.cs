/*
 * Crops an image by relative rectangle values into a temporary file, returning its path.
 */
namespace MedievalDesk.Core.Images;

public interface IImageCropper
{
    string CropToTemp(string sourcePath, double relX, double relY, double relW, double relH);
}
