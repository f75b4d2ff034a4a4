namespace User.Interfaces.Models;

/// <summary>
/// A playlist item: its video's size, and the ID of the overlay shown over it, if any.
/// </summary>
public sealed record SPlaylistItem(string ID, string? AttachedOverlayID, int Width, int Height);

/// <summary>
/// The content of playlist.json.
/// </summary>
public sealed record SPlaylist(SPlaylistItem[] Items);
