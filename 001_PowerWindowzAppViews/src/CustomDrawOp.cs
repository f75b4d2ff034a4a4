using Avalonia;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using SkiaSharp;

namespace PowerWindowzApp.Views;

/// <summary>
/// Paints an animated overlay's frame through Avalonia's Skia lease, into the part of bounds where
/// a picture of imageSize (the video's size), scaled uniformly and centred, lies. At 0x0 the frame
/// fills bounds.
/// </summary>
public sealed class CustomDrawOp(Rect bounds, SKBitmap frame, Size imageSize) : ICustomDrawOperation
{
    public Rect Bounds => bounds;

    public bool HitTest(Point p) => false;

    /// <summary>
    /// Never equal, so each render pass draws the frame of its time.
    /// </summary>
    public bool Equals(ICustomDrawOperation? other) => false;

    public void Render(ImmediateDrawingContext context)
    {
        if (context.TryGetFeature<ISkiaSharpApiLeaseFeature>() is not { } leaseFeature)
            return;

        using var lease = leaseFeature.Lease();
        var target = fit();
        lease.SkCanvas.DrawBitmap(frame, SKRect.Create((float)target.X, (float)target.Y, (float)target.Width, (float)target.Height));
    }

    private Rect fit()
    {
        if (imageSize.Width <= 0 || imageSize.Height <= 0)
            return bounds;

        var scale = Math.Min(bounds.Width / imageSize.Width, bounds.Height / imageSize.Height);
        var size = imageSize * scale;
        return new Rect(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2,
            size.Width, size.Height);
    }

    public void Dispose()
    {
    }
}
