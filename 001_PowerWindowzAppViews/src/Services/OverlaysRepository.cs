/*
 * Deserialises the overlay list from the configured PlaylistPath folder on each Load.
 */
using System.Text.Json;
using Common;
using User.Interfaces;
using User.Interfaces.Models;

namespace PowerWindowzApp.Services;

/// <summary>
/// Reads overlays.json from the PlaylistPath folder.
/// </summary>
public sealed class OverlaysRepository(ConfigGeneral config) : IOverlaysRepository
{
    /// <summary>
    /// Nothing is cached, so file edits show on the next call; a missing file throws.
    /// </summary>
    public SOverlays Load() =>
        JsonSerializer.Deserialize<SOverlays>(File.ReadAllText(Path.Combine(config.PlaylistPath, Consts.GLOBAL_OVERLAYS_FILE)))!;
}
