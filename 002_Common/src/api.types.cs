/*
 * Overlay kinds, exported as a TypeScript enum with fixed numeric values.
 */
using TypeGen.Core.TypeAnnotations;

namespace Common;

[ExportTsEnum]
public enum OverlayType
{
    IMAGE = 0,
    VIDEO = 1,
}
