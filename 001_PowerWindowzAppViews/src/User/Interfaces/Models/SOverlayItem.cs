using Common;

namespace User.Interfaces.Models;

/// <summary>
/// An overlay; its file in the overlays folder is named by its ID.
/// </summary>
public sealed record SOverlayItem(string ID, OverlayType Type);

/// <summary>
/// The content of overlays.json.
/// </summary>
public sealed record SOverlays(SOverlayItem[] Items);
