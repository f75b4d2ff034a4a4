using System.Globalization;
using System.IO.Compression;
using SkiaSharp;

namespace PowerWindowzApp.Helpers;

/// <summary>
/// An animated overlay (.pngz): a zip archive whose entries are the frames as PNG images, in
/// entry-name order, and whose archive comment holds the frame rate in frames per second. With no
/// comment or no number there the frame rate is 0.
/// </summary>
public sealed class PNGStore
{
    private readonly byte[][] frames;
    private int index;

    public PNGStore(string path)
    {
        using var zip = ZipFile.OpenRead(path);
        frames = zip.Entries.OrderBy(e => e.FullName, StringComparer.Ordinal).Select(read).ToArray();
        FrameRate = double.TryParse(zip.Comment, NumberStyles.Float, CultureInfo.InvariantCulture, out var fps) ? fps : 0;
        CurrentFrame = decode(0);
    }

    public double FrameRate { get; }

    /// <summary>
    /// The decoded current frame; the first one after loading.
    /// </summary>
    public SKBitmap CurrentFrame { get; private set; }

    /// <summary>
    /// Steps one frame forward; false on the last one, which stays current.
    /// </summary>
    public Task<bool> TryNextFrame() => step(1);

    /// <summary>
    /// Steps one frame back; false on the first one, which stays current.
    /// </summary>
    public Task<bool> TryPreviousFrame() => step(-1);

    private async Task<bool> step(int delta)
    {
        var next = index + delta;
        if (next < 0 || next >= frames.Length)
            return false;

        CurrentFrame = await Task.Run(() => decode(next));
        index = next;
        return true;
    }

    private SKBitmap decode(int frame) =>
        SKBitmap.Decode(frames[frame]) ?? throw new InvalidDataException($"Frame {frame} is not an image");

    private static byte[] read(ZipArchiveEntry entry)
    {
        using var stream = entry.Open();
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return buffer.ToArray();
    }
}
