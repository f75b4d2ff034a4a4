using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Common;
using PowerWindowzApp.Helpers;

namespace PowerWindowzApp.ViewModels;

/// <summary>
/// State of the overlay window: a borderless full-screen window showing Overlay (an image) or the
/// frames of FrameStore (an animated overlay), and the service menu's lines.
/// </summary>
public sealed class OverlayViewModel : INotifyPropertyChanged
{
    public static readonly Bitmap TRANSPARENT = new(AssetLoader.Open(Consts.OVERLAY_TRANSPARENT));

    private SystemDecorations systemDecorations = SystemDecorations.None;
    private WindowState windowState = WindowState.FullScreen;
    private Bitmap overlay = TRANSPARENT;
    private string info = "";
    private string internetStatus = "Internet: ...";

    public event PropertyChangedEventHandler? PropertyChanged;

    public SystemDecorations SystemDecorations { get => systemDecorations; set => set(ref systemDecorations, value); }

    public WindowState WindowState { get => windowState; set => set(ref windowState, value); }

    public Bitmap Overlay { get => overlay; set => set(ref overlay, value); }

    public string Info { get => info; set => set(ref info, value); }

    public string InternetStatus { get => internetStatus; set => set(ref internetStatus, value); }

    /// <summary>
    /// The animated overlay's frames; null while an image or nothing is shown.
    /// </summary>
    public PNGStore? FrameStore { get; set; }

    public bool ContextMenuVisible { get; set; }

    private void set<T>(ref T field, T value, [CallerMemberName] string name = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
