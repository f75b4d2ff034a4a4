/*
 * Loads the application's XAML and, under a classic desktop lifetime, makes the window opened by
 * the MainWindowHost singleton the main window, so Program.ServiceProvider must be built before
 * startup.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using PowerWindowzApp.Services;

namespace PowerWindowzApp;

public partial class App : Application
{
    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = Program.ServiceProvider.GetRequiredService<MainWindowHost>().Open();

        base.OnFrameworkInitializationCompleted();
    }
}
