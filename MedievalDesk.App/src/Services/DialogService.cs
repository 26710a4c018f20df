/*
 * Builds modal windows in code and shows them over the main window. ConfirmAsync and
 * PickImageAsync each build a body and pass it to ShowAsync with a callback that records the
 * result. Each returns whatever that callback captured once the window closes. Only the Ok button
 * runs the callback, so closing the window or pressing Cancel leaves the default result: false or
 * null.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;

namespace MedievalDesk.App.Services;

/// <summary>
/// Small modal windows over the main window: a confirmation, and a picture file to pick.
/// </summary>
public class DialogService
{
    /// <summary>
    /// Matched against lower-cased extensions, so a file named photo.JPG counts as ".jpg".
    /// </summary>
    private static readonly string[] PictureExtensions = [".jpg", ".jpeg", ".png", ".webp", ".bmp", ".gif"];

    public virtual async Task<bool> ConfirmAsync(string title, string message)
    {
        var answer = false;
        var text = new TextBlock { Text = message, TextWrapping = Avalonia.Media.TextWrapping.Wrap };
        // The answer only turns true through the Ok callback. If there is no main window,
        // ShowAsync returns without showing anything and the result stays false.
        await ShowAsync(title, text, () => answer = true);
        return answer;
    }

    /// <summary>
    /// Asks for a picture file: a path typed in, or one chosen from the pictures in the home and
    /// Pictures folders. Null when cancelled.
    /// </summary>
    public virtual async Task<string?> PickImageAsync(string title)
    {
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        // Three candidate folders are checked, and Distinct drops one when MyPictures is the same
        // path as home/Pictures. Only files directly inside each folder are listed, not those in
        // subfolders.
        var files = new[] { home, Path.Combine(home, "Pictures"), Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) }
            .Where(Directory.Exists).Distinct()
            .SelectMany(d => Directory.EnumerateFiles(d))
            .Where(f => PictureExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
            .Distinct().Order().ToList();
        var path = new TextBox { PlaceholderText = L.T("DialogImagePath") };
        var list = new ListBox { ItemsSource = files, Height = 220 };
        // Choosing an entry only copies its path into the text box. Ok reads the text box, so a
        // typed path works as well and is not checked for existence.
        list.SelectionChanged += (_, _) => { if (list.SelectedItem is string f) path.Text = f; };
        string? picked = null;
        await ShowAsync(title, new StackPanel { Spacing = 8, Children = { path, list } },
            () => picked = string.IsNullOrWhiteSpace(path.Text) ? null : path.Text.Trim());
        return picked;
    }

    private static async Task ShowAsync(string title, Control body, Action onOk)
    {
        var window = new Window
        {
            Title = title, Width = 520, SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };
        var ok = new Button { Content = L.T("Ok"), Classes = { "accent" } };
        var cancel = new Button { Content = L.T("Cancel"), Classes = { "ghost" } };
        // onOk runs before Close, so the captured value is already set when ShowDialog's task
        // completes and the caller reads it.
        ok.Click += (_, _) => { onOk(); window.Close(); };
        cancel.Click += (_, _) => window.Close();
        window.Content = new StackPanel
        {
            Margin = new Thickness(20), Spacing = 16,
            Children =
            {
                new TextBlock { Text = title, Classes = { "h2" } }, body,
                new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right, Children = { cancel, ok } }
            }
        };
        // The dialog is shown only when the desktop lifetime has a main window to own it;
        // otherwise the method returns at once.
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime { MainWindow: { } owner })
            await window.ShowDialog(owner);
    }
}
