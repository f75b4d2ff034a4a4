using Avalonia;
using Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using PowerWindowzApp.Services;
using User.Interfaces;

namespace PowerWindowzApp;

public static class Program
{
    /// <summary>
    /// The services the windows resolve from; built by ConfigureServices.
    /// </summary>
    public static IServiceProvider ServiceProvider { get; private set; } = null!;

    [STAThread]
    public static void Main(string[] args)
    {
        ConfigureServices(args);
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UsePlatformDetect().WithInterFont().LogToTrace();

    /// <summary>
    /// Reads the settings from appsettings.json beside the program, each overridable on the
    /// command line (--VideoLocation=...), and builds the services.
    /// </summary>
    public static void ConfigureServices(string[] args)
    {
        var config = new ConfigurationBuilder()
            .SetBasePath(Consts.Location)
            .AddJsonFile("appsettings.json", optional: false)
            .AddCommandLine(args)
            .Build()
            .Get<ConfigGeneral>()!;

        // Relative folders are taken from the program's folder.
        config.VideoLocation = Path.Combine(Consts.Location, config.VideoLocation);
        config.PlaylistPath = Path.Combine(Consts.Location, config.PlaylistPath);

        ServiceProvider = new ServiceCollection()
            .AddSingleton(config)
            .AddLogging(logging => logging.AddConsole())
            .AddCommonServices()
            .AddSingleton<IOverlaysRepository, OverlaysRepository>()
            .AddSingleton<MainWindowHost>()
            .AddSingleton<IMainWindowHost>(s => s.GetRequiredService<MainWindowHost>())
            .BuildServiceProvider();
    }
}
