/*
 * Immutable record of one screen's playback state, exported by TypeGen as a TypeScript interface
 * with Duration and OverlayType marked optional.
 */
namespace Common;

[TypeGen.Core.TypeAnnotations.ExportTsInterface]
public sealed record ScreenChangeStateMessage
(
	string ID,
	bool   State,
	double CurrentTime,
	[property: TypeGen.Core.TypeAnnotations.TsOptional]
	double? Duration,
	int    Volume,
	[property: TypeGen.Core.TypeAnnotations.TsOptional]
	OverlayType? OverlayType,
	bool         StartActive,
	bool         StopActive
)
{
	/// <summary>
	/// Formats ID, State and both times to one decimal place; a null Duration prints as empty text.
	/// </summary>
	public override string ToString() => $"[{ID}] {State}, CurrentTime={CurrentTime:F1} sec, Duration={Duration:F1} sec";
}
