using User.Interfaces.Models;

namespace User.Interfaces;

/// <summary>
/// The overlays the playlist items can attach, read anew on each Load.
/// </summary>
public interface IOverlaysRepository
{
    SOverlays Load();
}
