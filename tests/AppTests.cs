/*
 * Drives the real composition in a headless Avalonia session. Each test rebuilds the services
 * through Program.ConfigureServices, then opens and shows the window so that its Opened handler
 * loads the first playlist item. Tests then check the view model, the decoded frames or the
 * rendered pixels. Command-line arguments override the shipped settings where a test needs its own
 * folders. Playback and pinging are awaited by polling up to 50 times at 100 ms, about five
 * seconds.
 */
using System.IO.Compression;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Common;
using Microsoft.Extensions.DependencyInjection;
using PowerWindowzApp;
using PowerWindowzApp.Helpers;
using PowerWindowzApp.Services;
using PowerWindowzApp.ViewModels;
using PowerWindowzApp.Views;
using User.Interfaces.Models;

[assembly: AvaloniaTestApplication(typeof(Tests.TestApp))]

namespace Tests;

public static class TestApp
{
    /// <summary>
    /// Skia with UseHeadlessDrawing off makes headless windows really render, which
    /// CaptureRenderedFrame needs in order to return pixels.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .WithInterFont();
}

/// <summary>
/// The overlay window as the program composes it: the shipped appsettings.json and sample media.
/// </summary>
public class AppTests
{
    private static readonly string Media = Path.Combine(AppContext.BaseDirectory, "media");

    /// <summary>
    /// ServiceProvider is static and rebuilt on every call, so each test gets fresh singletons;
    /// Show raises Opened, which reads the playlist and starts its first item.
    /// </summary>
    private static OverlayWindow start(params string[] args)
    {
        Program.ConfigureServices(args);
        var window = Program.ServiceProvider.GetRequiredService<MainWindowHost>().Open();
        window.Show();
        return window;
    }

    private static OverlayViewModel model(OverlayWindow window) => (OverlayViewModel)window.DataContext!;

    /// <summary>
    /// Alpha of the current frame in the middle of the sample banner's row, at x.
    /// </summary>
    private static byte bannerAt(OverlayWindow window, int x) => model(window).FrameStore!.CurrentFrame.GetPixel(x, 178).Alpha;

    [AvaloniaFact]
    public void StartOpensTheWindowWithTheFirstItemsOverlay()
    {
        var window = start();

        Assert.True(window.IsVisible);
        Assert.Equal(WindowState.FullScreen, window.WindowState);
        Assert.Equal(SystemDecorations.None, window.SystemDecorations);
        Assert.Equal("intro.pngz", window.Current!.ID);
        Assert.True(window.IsStartActive);
        // An animated overlay draws through FrameStore, so the still image stays the shared
        // transparent bitmap.
        Assert.Same(OverlayViewModel.TRANSPARENT, model(window).Overlay);
    }

    [AvaloniaFact]
    public void ImageOverlayIsDecodedTo3840Wide()
    {
        var window = start();

        window.ChangeOverlay(new SPlaylistItem("item", "logo.png", 1920, 1080));

        Assert.Equal(OverlayType.IMAGE, window.Current!.Type);
        Assert.Equal(new PixelSize(3840, 2160), model(window).Overlay.PixelSize);
        Assert.Null(model(window).FrameStore);
        Assert.False(window.IsStartActive);
    }

    [AvaloniaFact]
    public async Task VideoOverlayStepsToTheLastFrameAndBack()
    {
        var window = start();
        // The frame rate of 8 comes from the archive comment; on frame 0 the banner row is still
        // empty at x=383.
        Assert.Equal(8, model(window).FrameStore!.FrameRate);
        Assert.Equal(0, bannerAt(window, 383));

        // 8 frames at 8 fps take a second; the last one stays.
        for (var i = 0; i < 50 && bannerAt(window, 383) == 0; i++)
            await Task.Delay(100);
        // A further wait past the last frame checks that the banner stays, with start still
        // active.
        await Task.Delay(300);
        Assert.True(window.IsStartActive);
        Assert.NotEqual(0, bannerAt(window, 383));

        var frame = window.CaptureRenderedFrame()!;
        using (var pixels = frame.Lock())
        {
            // The 16:9 item is fitted into the window; the banner's row lies at 178/216 of it.
            var scale = Math.Min(window.Bounds.Width / 1920, window.Bounds.Height / 1080);
            // This is the same fit as CustomDrawOp: for a 1920x1080 window, scale is 1, the top
            // offset is 0 and y = 1080*178/216 = 890.
            var y = (int)((window.Bounds.Height - 1080 * scale) / 2 + 1080 * scale * 178 / 216);
            var row = new int[pixels.Size.Width];
            System.Runtime.InteropServices.Marshal.Copy(pixels.Address + y * pixels.RowBytes, row, 0, row.Length);
            // The mask drops each pixel's top byte, so only non-zero colour bytes count as drawn
            // banner.
            Assert.Contains(row, p => (p & 0xFFFFFF) != 0);
        }

        // Stopping steps the frames back; once the banner clears at x=100, x=10 must still be
        // covered on the frame reached.
        window.StartStopOverlay(false);
        Assert.True(window.IsStopActive);
        Assert.False(window.IsStartActive);
        for (var i = 0; i < 50 && bannerAt(window, 100) != 0; i++)
            await Task.Delay(100);
        await Task.Delay(300);
        Assert.Equal(0, bannerAt(window, 100));
        Assert.NotEqual(0, bannerAt(window, 10));

        // A second stop turns the stop state off again.
        window.StartStopOverlay(false);
        Assert.False(window.IsStopActive);
    }

    [AvaloniaFact]
    public void MissingOrUnplayableOverlaysLeaveItTransparent()
    {
        var window = start();
        // The temporary folder's overlays.json lists logo.png with its file, gone.png without one,
        // and still.pngz, a one-frame archive with no comment and hence frame rate 0.
        var folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "overlays"));
        File.Copy(Path.Combine(Media, "overlays", "logo.png"), Path.Combine(folder, "overlays", "logo.png"));
        using (var still = ZipFile.Open(Path.Combine(folder, "overlays", "still.pngz"), ZipArchiveMode.Create))
            still.CreateEntryFromFile(Path.Combine(Media, "overlays", "logo.png"), "0.png");
        File.WriteAllText(Path.Combine(folder, Consts.GLOBAL_OVERLAYS_FILE),
            """{ "Items": [ { "ID": "logo.png", "Type": 0 }, { "ID": "gone.png", "Type": 0 }, { "ID": "still.pngz", "Type": 1 } ] }""");
        // Both folders and the ping address come in as command-line settings, which override
        // appsettings.json.
        Program.ConfigureServices([$"--VideoLocation={folder}", $"--PlaylistPath={folder}", "--PingAddress=127.0.0.1"]);

        // The cases are no overlay ID, an ID absent from overlays.json, a listed ID whose file is
        // missing, and an archive with frame rate 0.
        foreach (var overlayId in new[] { null, "unknown.png", "gone.png", "still.pngz" })
        {
            // Each case first shows a visible logo, so the asserts below prove a reset to
            // transparent rather than an unchanged window.
            window.ChangeOverlay(new SPlaylistItem("item", "logo.png", 0, 0));
            Assert.NotSame(OverlayViewModel.TRANSPARENT, model(window).Overlay);

            window.ChangeOverlay(new SPlaylistItem("item", overlayId, 0, 0));

            Assert.Same(OverlayViewModel.TRANSPARENT, model(window).Overlay);
            Assert.Null(model(window).FrameStore);
            Assert.Null(window.Current);
        }
    }

    [AvaloniaFact]
    public void PointerPressTogglesTheServiceMenu()
    {
        var window = start();
        // The service menu is the flyout attached to the image control; clicks at (20, 20) reach
        // the window through it.
        var flyout = FlyoutBase.GetAttachedFlyout(window.FindControl<Image>("image")!)!;

        window.MouseDown(new Point(20, 20), MouseButton.Left);
        window.MouseUp(new Point(20, 20), MouseButton.Left);
        Assert.True(flyout.IsOpen);
        Assert.True(window.FindControl<Button>("btnQUIT")!.IsFocused);

        // A second click closes it and clears ContextMenuVisible; the third reopens it, so the
        // toggle repeats rather than latching.
        window.MouseDown(new Point(20, 20), MouseButton.Left);
        window.MouseUp(new Point(20, 20), MouseButton.Left);
        Assert.False(flyout.IsOpen);
        Assert.False(((OverlayViewModel)window.DataContext!).ContextMenuVisible);

        window.MouseDown(new Point(20, 20), MouseButton.Left);
        window.MouseUp(new Point(20, 20), MouseButton.Left);
        Assert.True(flyout.IsOpen);
    }

    [AvaloniaFact]
    public void InfoShowsTheDeviceFingerprint()
    {
        var window = start();

        // The info line embeds the fingerprint of the SystemInfo held by the same provider.
        Assert.Equal($"Device: {Program.ServiceProvider.GetRequiredService<SystemInfo>().DeviceFingerprint}", model(window).Info);
    }

    [AvaloniaFact]
    public async Task InternetStatusPingsTheConfiguredAddress()
    {
        var window = start();

        // InternetStatus starts as "Internet: ..."; the loop waits for it to switch to the online
        // text.
        for (var i = 0; i < 50 && !model(window).InternetStatus.StartsWith("Internet: Online"); i++)
            await Task.Delay(100);

        Assert.StartsWith("Internet: Online, RTT: ", model(window).InternetStatus);
    }

    [AvaloniaFact]
    public async Task SoundMixerKeyAsksExplorerForTheVolumeSettings()
    {
        var window = start();
        var folder = Directory.CreateTempSubdirectory().FullName;
        var output = Path.Combine(folder, "explorer.out");
        // A shell script named explorer.exe is placed first on PATH; it forwards its arguments to
        // the executable under stubs and appends that output to explorer.out.
        var standIn = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/explorer.exe"));
        // explorer.exe on PATH here runs the stand-in with its output kept in a file.
        File.WriteAllText(Path.Combine(folder, "explorer.exe"), $"#!/bin/sh\nexec '{standIn}' \"$@\" >> '{output}'\n");
        // The script needs read and execute rights to be launched through PATH.
        File.SetUnixFileMode(Path.Combine(folder, "explorer.exe"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", $"{folder}:{path}");
        try
        {
            // W is the sound-mixer key; the output file appears once the launched process writes.
            window.KeyPressQwerty(PhysicalKey.W, RawInputModifiers.None);
            for (var i = 0; i < 50 && !File.Exists(output); i++)
                await Task.Delay(100);
        }
        finally
        {
            // PATH is restored even when the key press or the wait throws.
            Environment.SetEnvironmentVariable("PATH", path);
        }

        // The file holds exactly one line, so there was one launch, with ms-settings:apps-volume
        // as its argument.
        Assert.Equal("explorer.exe stand-in: ms-settings:apps-volume\n", File.ReadAllText(output));
    }

    [AvaloniaFact]
    public void RotationKeysTurnTheDisplayAsLabelled()
    {
        var window = start();

        // For each key, the expected mode follows: orientations 1 and 3 give 1080x1920, and 0 and
        // 2 give 1920x1080. From 2 to 3 the sum is 5, which is odd, so ScreenRotation swaps
        // 1920x1080 to 1080x1920.
        foreach (var (key, width, height, orientation) in new[]
                 {
                     (PhysicalKey.S, 1080, 1920, 1), (PhysicalKey.A, 1920, 1080, 0),
                     (PhysicalKey.Digit5, 1920, 1080, 2), (PhysicalKey.Digit6, 1080, 1920, 3), (PhysicalKey.Digit3, 1920, 1080, 0),
                 })
        {
            window.KeyPressQwerty(key, RawInputModifiers.None);

            // The mode is read back after each key, so each row starts from the previous row's
            // result.
            var mode = new ScreenRotation.DEVMODE();
            Assert.True(ScreenRotation.EnumDisplaySettings(null, ScreenRotation.ENUM_CURRENT_SETTINGS, ref mode));
            Assert.Equal((width, height, orientation), (mode.dmPelsWidth, mode.dmPelsHeight, mode.dmDisplayOrientation));
        }
    }
}
