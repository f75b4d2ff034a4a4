using System.Text.Json;
using Avalonia.Input;
using Common;
using PowerWindowzApp.ViewModels;
using PowerWindowzApp.Views;
using User.Interfaces;
using User.Interfaces.Models;

namespace PowerWindowzApp.Services;

/// <summary>
/// Opens the overlay window, gives it the first playlist item once it is open and starts that
/// overlay forward; pointer presses the window forwards toggle its service menu.
/// </summary>
public sealed class MainWindowHost(ConfigGeneral config, SystemInfo systemInfo) : IMainWindowHost
{
    private OverlayWindow? window;

    public OverlayWindow Open()
    {
        var opened = new OverlayWindow { DataContext = new OverlayViewModel { Info = $"Device: {systemInfo.DeviceFingerprint}" } };
        opened.Opened += (_, _) =>
        {
            var playlist = JsonSerializer.Deserialize<SPlaylist>(
                File.ReadAllText(Path.Combine(config.PlaylistPath, Consts.GLOBAL_PLAYLIST_FILE)))!;
            opened.ChangeOverlay(playlist.Items.FirstOrDefault()!);
            opened.StartStopOverlay(true);
        };
        return window = opened;
    }

    public void ExecutePointerPressed(PointerPressedEventArgs e)
    {
        window?.ShowContextMenu();
        // The press bubbles from the image to the window, and each would toggle the menu again.
        e.Handled = true;
    }
}
