// Stand-in for the Hardware.Info package, which no registry here serves: a small replacement that
// reads the real values on Linux from /sys/class/dmi/id. Only the members Common calls are here.
namespace Hardware.Info;

public sealed class Motherboard
{
    public string SerialNumber { get; init; } = "";
}

public sealed class BIOS
{
    public string Version { get; init; } = "";
}

public sealed class HardwareInfo
{
    private const string DMI = "/sys/class/dmi/id";

    public List<Motherboard> MotherboardList { get; } = [];
    public List<BIOS> BiosList { get; } = [];

    /// <summary>
    /// One entry for the machine; its serial is empty where the machine exposes none (or only to
    /// root).
    /// </summary>
    public void RefreshMotherboardList()
    {
        MotherboardList.Clear();
        MotherboardList.Add(new Motherboard { SerialNumber = read("board_serial") ?? "" });
    }

    /// <summary>
    /// An entry only where the BIOS version can be read.
    /// </summary>
    public void RefreshBIOSList()
    {
        BiosList.Clear();
        if (read("bios_version") is { } version)
            BiosList.Add(new BIOS { Version = version });
    }

    private static string? read(string name)
    {
        try
        {
            return File.ReadAllText(Path.Combine(DMI, name)).Trim();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }
}
