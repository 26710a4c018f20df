/*
 * Loads and saves AppSettings synchronously, and lists the VisionProvider choices.
 */
namespace MedievalDesk.Core.Settings;

public interface ISettingsStore
{
    AppSettings Load();
    void Save(AppSettings settings);
}

public enum VisionProvider
{
    None,
    Claude,
    OpenAI
}
