using Avalonia.Input;

namespace User.Interfaces;

/// <summary>
/// Hosts the overlay window; the window forwards its pointer presses here.
/// </summary>
public interface IMainWindowHost
{
    void ExecutePointerPressed(PointerPressedEventArgs e);
}
