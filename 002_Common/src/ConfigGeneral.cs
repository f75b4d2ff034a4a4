namespace Common;

/// <summary>
/// Settings model; every member is a settable property so a serializer can fill it, and nothing
/// here checks for null or empty values.
/// </summary>
public class ConfigGeneral
{
    public string VideoLocation { get; set; }
    public string VideoPath { get; set; }
    public string PlaylistPath { get; set; }
    public string[] ExternalStorages { get; set; }
    public string ServerUrl { get; set; }
    /// <summary>
    /// The address the internet-status line pings.
    /// </summary>
    public string PingAddress { get; set; } = "8.8.8.8";
}
