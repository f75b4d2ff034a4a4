namespace Shared.Middlewares;

/// <summary>
/// The JSON body ExceptionHandler writes. StackTrace is null unless the handler runs in debug mode.
/// </summary>
public sealed record ErrorResult(
    string TraceId,
    string Title,
    int Status,
    string Type,
    IDictionary<string, string[]> Errors,
    string? StackTrace);
