using System.Runtime.InteropServices;
using Avalonia.Platform;

namespace PowerWindowzApp.Helpers;

/// <summary>
/// Turns the display through Windows' display settings in user32: reads the current mode, sets
/// the orientation (Landscape 0, Portrait 90, LandscapeFlipped 180, PortraitFlipped 270 degrees)
/// and swaps width and height when going between landscape and portrait.
/// </summary>
public static class ScreenRotation
{
    internal const int ENUM_CURRENT_SETTINGS = -1;
    private const int DISP_CHANGE_SUCCESSFUL = 0;
    private const int DMDO_DEFAULT = 0, DMDO_90 = 1, DMDO_180 = 2, DMDO_270 = 3;

    /// <summary>
    /// DEVMODEA, the display fields in use.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
        public int dmFields;
        public int dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
        public short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
        public int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
    }

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    internal static extern bool EnumDisplaySettings(string? deviceName, int modeNum, ref DEVMODE devMode);

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    private static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);

    /// <summary>
    /// True when the display took the new mode.
    /// </summary>
    public static bool SetOrientation(ScreenOrientation orientation)
    {
        var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
        if (!EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref mode))
            return false;

        var target = orientation switch
        {
            ScreenOrientation.Portrait => DMDO_90,
            ScreenOrientation.LandscapeFlipped => DMDO_180,
            ScreenOrientation.PortraitFlipped => DMDO_270,
            _ => DMDO_DEFAULT,
        };

        // Odd orientations are portrait: between landscape and portrait, width and height swap.
        if ((mode.dmDisplayOrientation + target) % 2 == 1)
            (mode.dmPelsWidth, mode.dmPelsHeight) = (mode.dmPelsHeight, mode.dmPelsWidth);

        mode.dmDisplayOrientation = target;
        return ChangeDisplaySettings(ref mode, 0) == DISP_CHANGE_SUCCESSFUL;
    }
}
