/*
 * Shortens Serilog's SourceContext property on each log event. Entries from a request-logging
 * middleware become "Request", and dotted type names keep only the first namespace segment and the
 * class name. Events without a string SourceContext pass through unchanged.
 */
using Serilog.Core;
using Serilog.Events;

namespace Shared.Services;

public sealed class SourceContextEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        if (!logEvent.Properties.TryGetValue("SourceContext", out var sourceContextPropValue))
        {
            return;
        }

        if (sourceContextPropValue is not ScalarValue sourceContextScalar) 
            return;
        
        if (sourceContextScalar.Value is not string sourceContext) 
            return;
        
        // The match is on the suffix only, so a type with that name in any namespace is relabeled.
        logEvent.AddOrUpdateProperty(sourceContext.EndsWith(".RequestLoggingMiddleware")
                                         ? new LogEventProperty("SourceContext", new ScalarValue("Request"))
                                         : new LogEventProperty("SourceContext", new ScalarValue(compactFullClassName(sourceContext))));
    }

    /// <summary>
    /// For example, "Api.Services.Orders.OrderService" becomes "Api/OrderService", while
    /// "Api.OrderService" with one dot and names without a dot come back unchanged.
    /// </summary>
    private static string compactFullClassName(string source)
    {
        var sourceSpan = source.AsSpan();
        
        int firstDotIndex = sourceSpan.IndexOf('.');
        if (firstDotIndex == -1)
        {
            return source;
        }

        int lastDotIndex = sourceSpan.LastIndexOf('.');
        if (lastDotIndex != firstDotIndex)
        {
            var namespaceSpan = sourceSpan[..firstDotIndex];
            var classNameSpan = sourceSpan[(lastDotIndex + 1)..];
            return $"{namespaceSpan}/{classNameSpan}";
        }

        return source;
    }
}
