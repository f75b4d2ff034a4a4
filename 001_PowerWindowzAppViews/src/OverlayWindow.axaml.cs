/*
 * Shows an overlay in a window: ChangeOverlay looks up the overlay attached to a playlist item and
 * either decodes a still image into the view model's Overlay or opens a PNGStore of frames for a
 * video. Two timers step those frames forward or backward at the store's frame rate, and Render
 * passes the current frame and the item's size to a CustomDrawOp. A third timer, started once the
 * window has loaded, pings the configured address each second and writes the result to
 * InternetStatus. ChangeOverlay and clearOverlay stop both frame timers before they replace or
 * drop the frame store, because the tick handlers dereference it without a null check. Keys and
 * flyout buttons quit the process, open the sound mixer settings or rotate the screen.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Threading;
using Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using PowerWindowzApp.Helpers;
using PowerWindowzApp.ViewModels;
using User.Interfaces;
using User.Interfaces.Models;


namespace PowerWindowzApp.Views;


public partial class OverlayWindow : Window
{
    /// <summary>
    /// Drives the ping status line; its one-second interval is never changed.
    /// </summary>
    private readonly DispatcherTimer dispatcherTimer = new()
    {
        Interval = TimeSpan.FromSeconds(1)
    };

    /// <summary>
    /// Steps video frames forward; ChangeOverlay and StartStopOverlay replace the interval with
    /// 1/FrameRate seconds, so 25 fps gives 0.04 s.
    /// </summary>
    private readonly DispatcherTimer timerForward = new()
    {
        Interval = TimeSpan.FromSeconds(1)
    };

    /// <summary>
    /// Steps video frames backward; only StartStopOverlay sets its interval from the frame rate.
    /// </summary>
    private readonly DispatcherTimer timerBack = new()
    {
        Interval = TimeSpan.FromSeconds(1)
    };

    /// <summary>
    /// Pixel width that image overlays are decoded to; DecodeToWidth scales the height to match.
    /// </summary>
    private const int WIDTH = 3840;

    /// <summary>
    /// Size of the current playlist item, passed to CustomDrawOp on every render.
    /// </summary>
    private Size imageSize;


    private OverlayViewModel viewModel => (OverlayViewModel)DataContext!;

    /// <summary>
    /// These services are resolved from the provider on each access rather than stored.
    /// </summary>
    private ConfigGeneral config => Program.ServiceProvider.GetRequiredService<ConfigGeneral>();

    private ILogger<OverlayWindow> logger => Program.ServiceProvider.GetRequiredService<ILogger<OverlayWindow>>();

    private IMainWindowHost mainWindowHost => Program.ServiceProvider.GetRequiredService<IMainWindowHost>();

    private IOverlaysRepository overlaysRepository => Program.ServiceProvider.GetRequiredService<IOverlaysRepository>();


    /// <summary>
    /// Repository entry matched in ChangeOverlay; it is null after clearOverlay or when no entry
    /// matched.
    /// </summary>
    public SOverlayItem? Current { get; private set; }

    public bool IsStartActive => timerForward.IsEnabled;

    public bool IsStopActive => timerBack.IsEnabled;


    public OverlayWindow()
    {
        InitializeComponent();
    }


    private void Control_OnLoaded(object sender, RoutedEventArgs e)
    {
        // In the designer no tick handlers are attached and the ping timer never starts.
        if (Design.IsDesignMode)
            return;


        timerForward.Tick += timerForward_Tick;
        timerBack.Tick += timerBack_Tick;

        // The status line is refreshed about once a second by pinging the address from the settings.
        dispatcherTimer.Tick += async (_, _) =>
        {
            using Ping ping = new Ping();

            // The address is read from the settings and parsed again on every tick.
            PingReply reply = await ping.SendPingAsync(System.Net.IPAddress.Parse(config.PingAddress));

            await Dispatcher.UIThread.InvokeAsync(() =>
                viewModel.InternetStatus = "Internet: " + (reply.Status == IPStatus.Success
                    ? $"Online, RTT: {reply.RoundtripTime} ms"
                    : $"Offline ({reply.Status})"));
        };
        dispatcherTimer.Start();
    }

    public async Task<int> UpdatePosition( int positionMs, int durationMs )
    {
        return 0;
    }


    public override void Render(DrawingContext context)
    {
        base.Render(context);
        // Image overlays leave FrameStore null, so only the base render runs for them.
        if (viewModel.FrameStore is null)
            return;


        var frame = viewModel.FrameStore.CurrentFrame;
        context.Custom(new CustomDrawOp(Bounds, frame, imageSize));
    }


    public void ChangeOverlay( SPlaylistItem current )
    {
        timerForward.Stop();
        timerBack.Stop();

        // An item of 1920x1080 gives Size(1920, 1080); a null item or a zero or negative dimension
        // gives (0, 0).
        imageSize = current is { Width: > 0, Height: > 0 } ? new Size(current.Width, current.Height) : new Size(0, 0);

        if (current == null || string.IsNullOrEmpty(current.AttachedOverlayID))
        {
            clearOverlay();
            return;
        }

        // The overlay needs both a repository entry with this ID and a file named by the ID under
        // the overlay subfolder; if either is missing, an error is logged and the overlay is
        // cleared.
        Current = overlaysRepository.Load().Items.FirstOrDefault(p => p.ID == current.AttachedOverlayID);
        string path = Path.Combine(config.VideoLocation, Consts.OVERLAY_SUBDIR, current.AttachedOverlayID);
        if (!File.Exists(path) || Current is null)
        {
            logger.LogError("[{0}] Can't found overlay [{1}], skip & set transparent", current.ID,
                current.AttachedOverlayID);
            clearOverlay();
            return;
        }

        switch (Current.Type)
        {
            case OverlayType.IMAGE:
                viewModel.FrameStore = null;
                // The frame store is dropped first so Render draws no stale video frame; the whole
                // file is read into memory and then decoded to WIDTH.
                viewModel.Overlay = Bitmap.DecodeToWidth(new MemoryStream(File.ReadAllBytes(path)), WIDTH,
                    BitmapInterpolationMode.HighQuality);
                break;
            case OverlayType.VIDEO:
                try
                {
                    // The bitmap is made transparent so only the custom-drawn frames are visible.
                    viewModel.Overlay = OverlayViewModel.TRANSPARENT;

                    viewModel.FrameStore = new PNGStore(path);
                    // The interval is set here but the timer is not started; playback begins
                    // through StartStopOverlay.
                    timerForward.Interval = TimeSpan.FromSeconds(1.0 / viewModel.FrameStore.FrameRate);
                    Dispatcher.UIThread.InvokeAsync(InvalidateMeasure);
                } catch( Exception ex )
                {
                    logger.LogWarning(
                        "[{0}] Can't load overlay VIDEO OVERLAY [{1}], skip & set transparent. Exception: {2}",
                        current.ID, current.AttachedOverlayID, ex);
                    clearOverlay();
                }

                break;
            default:
                clearOverlay();
                break;
        }
    }

    /// <summary>
    /// Each direction toggles: calling with true twice starts forward playback and then pauses it.
    /// Starting one direction always stops the other. Nothing happens without a frame store.
    /// </summary>
    public void StartStopOverlay( bool isStart )
    {
        if (viewModel.FrameStore is null)
            return;

        if (isStart)
        {
            timerBack.Stop();
            if (timerForward.IsEnabled)
            {
                timerForward.Stop();
                return;
            }

            timerForward.Interval = TimeSpan.FromSeconds(1.0 / viewModel.FrameStore.FrameRate);
            timerForward.Start();
        }
        else
        {
            timerForward.Stop();
            if (timerBack.IsEnabled)
            {
                timerBack.Stop();
                return;
            }

            timerBack.Interval = TimeSpan.FromSeconds(1.0 / viewModel.FrameStore.FrameRate);
            timerBack.Start();
        }
    }


    /// <summary>
    /// Advances the store by one frame, then invalidates measure.
    /// </summary>
    private async void timerForward_Tick( object? sender, EventArgs e )
    {
        await viewModel.FrameStore!.TryNextFrame();
        InvalidateMeasure();
    }

    private async void timerBack_Tick( object? sender, EventArgs e )
    {
        await viewModel.FrameStore!.TryPreviousFrame();
        InvalidateMeasure();
    }

    private void videoView_OnPointerPressed( object? sender, Avalonia.Input.PointerPressedEventArgs e )
    {
        // Pointer presses are handed to the main window host.
        mainWindowHost.ExecutePointerPressed(e);
    }

    private void inputElement_OnKeyDown( object? sender, Avalonia.Input.KeyEventArgs e )
    {
        // Q and 1 quit, F4 quits only with Alt held, and W/2, A/3, S/4, D/5 and F/6 run the same
        // handlers as the flyout buttons, as their labels say.
        switch (e.Key)
        {
            case Avalonia.Input.Key.D1:
            case Avalonia.Input.Key.Q:
                // Kill ends the process at once, without a normal shutdown.
                Process.GetCurrentProcess().Kill();
                break;
            case Avalonia.Input.Key.F4:
                if (e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Alt))
                    Process.GetCurrentProcess().Kill();

                break; // <ALT> + <F4> is 'QUIT' shortcut

            case Avalonia.Input.Key.D2:
            case Avalonia.Input.Key.W:
                btnSOUND_MIXER_Click(sender, e);
                break;
            case Avalonia.Input.Key.D3:
            case Avalonia.Input.Key.A:
                btnDISPLAY_LANDSCAPE_Click(sender, e);
                break;
            case Avalonia.Input.Key.D4:
            case Avalonia.Input.Key.S:
                btnDISPLAY_PORTRAIT_Click(sender, e);
                break;
            case Avalonia.Input.Key.D5:
            case Avalonia.Input.Key.D:
                btnDISPLAY_LANDSCAPE_INV_Click(sender, e);
                break;
            case Avalonia.Input.Key.D6:
            case Avalonia.Input.Key.F:
                btnDISPLAY_PORTRAIT_INV_Click(sender, e);
                break;
        }
    }


    /// <summary>
    /// The timers are stopped before FrameStore is set to null, so no later tick reads a null
    /// store.
    /// </summary>
    private void clearOverlay()
    {
        timerBack.Stop();
        timerForward.Stop();

        viewModel.Overlay = OverlayViewModel.TRANSPARENT;
        viewModel.FrameStore = null;
        Current = null;

        InvalidateMeasure();
    }

    public void ShowContextMenu()
    {
        // Each call toggles the flyout; when it opens, focus moves to the quit button.
        viewModel.ContextMenuVisible = !viewModel.ContextMenuVisible;
        if (viewModel.ContextMenuVisible)
        {
            FlyoutBase.ShowAttachedFlyout(image);
            btnQUIT.Focus();
        }
        else
        {
            FlyoutBase? flyout = FlyoutBase.GetAttachedFlyout(image);
            flyout?.Hide();
        }
    }

    private void btnQUIT_Click( object sender, RoutedEventArgs e ) => Process.GetCurrentProcess().Kill();

    private void btnSOUND_MIXER_Click( object sender, RoutedEventArgs e )
    {
        // Runs explorer with the ms-settings URI for the per-app volume page.
        Process.Start(new ProcessStartInfo("explorer.exe") { Arguments = "ms-settings:apps-volume" });
    }

    /// <summary>
    /// The four rotation handlers differ only in the ScreenOrientation value they pass.
    /// </summary>
    private void btnDISPLAY_LANDSCAPE_Click( object sender, RoutedEventArgs e ) =>
        ScreenRotation.SetOrientation(ScreenOrientation.Landscape);

    private void btnDISPLAY_PORTRAIT_Click( object sender, RoutedEventArgs e ) =>
        ScreenRotation.SetOrientation(ScreenOrientation.Portrait);

    private void btnDISPLAY_LANDSCAPE_INV_Click( object sender, RoutedEventArgs e ) =>
        ScreenRotation.SetOrientation(ScreenOrientation.LandscapeFlipped);

    private void btnDISPLAY_PORTRAIT_INV_Click( object sender, RoutedEventArgs e ) =>
        ScreenRotation.SetOrientation(ScreenOrientation.PortraitFlipped);
}
