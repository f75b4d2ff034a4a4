/*
 * Shared constants: the app's base directory, file names and extensions for playlists, overlays,
 * thumbnails and temp files, supported video extensions, thumbnail size, and virtual-key codes.
 * Every key code declared here is also collected into BTN_HOOKs.
 */
using System;

namespace Common;

public static class Consts
{
    /// <summary>
    /// Trim removes backslashes from both ends, so a trailing separator goes too: "\C:\App\"
    /// becomes "C:\App", and paths built from this must add their own separator.
    /// </summary>
    public static readonly string Location = AppContext.BaseDirectory.Trim('\\');  // NB: for packaged Avalonia apps OS prepends '\' for some unknown reason
    public const string GLOBAL_PLAYLIST_FILE = "playlist.json";
    public const string GLOBAL_OVERLAYS_FILE = "overlays.json";
    public const string OVERLAY_CONTAINER_EXT = ".pngz";            // animated overlay file with all frames
    public const string OVERLAY_FRAME_EXT     = ".png";             // static overlay single frame
    public const string THUMB_EXT = ".jpg";
    public const string TEMP_EXT  = ".tmp";
    public const string OVERLAY_THUMB_EXT = ".thumb.png";
    public const string OVERLAY_SUBDIR = "overlays";
    public static readonly Uri OVERLAY_TRANSPARENT = new("avares://PowerWindowzApp/Assets/transparent.png");
    public const string RTSP_PREFIX = "rtsp://";
    public static readonly string[] SUPPORTED_VIDEO_EXTENSIONS = [".mp4", ".mov", ".wmv",
                                                                  ".avi", ".mkv", ".webm",
                                                                  ".gif"];
    public const int THUMB_WIDTH  = 320;
    public const int THUMB_HEIGHT = 240;
    // =================== Hotkeys ===============
    public const int BTN_HOME = 172, BTN_BACK = 166, BTN_FORW  = 167;         //  browser navigation
    public const int VK_MEDIA_PLAY_PAUSE = 179, VK_MEDIA_NEXT_TRACK = 176, VK_MEDIA_PREV_TRACK = 177;  // media
    public const int VK_LMENU = 164, VK_RMENU = 165, VK_BROWSER_SEARCH = 170, VK_APPS = 93;           // other remotes
    public const int VK_1 = 49, VK_2 = 50;                                                            // content prev/next
    /// <summary>
    /// A key code only joins this set if it is listed here; declaring its constant above is not
    /// enough.
    /// </summary>
    public static readonly int[] BTN_HOOKs = [BTN_HOME, BTN_BACK, BTN_FORW,
                                              VK_MEDIA_PLAY_PAUSE, VK_MEDIA_NEXT_TRACK, VK_MEDIA_PREV_TRACK, VK_LMENU, VK_RMENU, VK_BROWSER_SEARCH, VK_APPS, VK_1, VK_2];
}
