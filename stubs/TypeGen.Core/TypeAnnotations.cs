// Stand-in for the TypeGen package (TypeGen.Core.TypeAnnotations), which no registry here serves.
// TypeGen generates TypeScript from C# and is not run here: these are only the attributes Common
// puts on its types, and they do nothing.
namespace TypeGen.Core.TypeAnnotations;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public sealed class ExportTsInterfaceAttribute : Attribute;

[AttributeUsage(AttributeTargets.Enum)]
public sealed class ExportTsEnumAttribute : Attribute;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class TsOptionalAttribute : Attribute;
