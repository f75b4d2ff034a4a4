/*
 * Builds the terminal branch that the exception-handling middleware runs after a failure. It
 * writes a JSON error body with the exception message, and in debug mode only, the stack trace.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;

namespace Shared.Middlewares;

public sealed class ExceptionHandler
{
    private IApplicationBuilder _app;
    private bool _isDebug;

    public ExceptionHandler(IApplicationBuilder app, bool isDebug)
    {
        _app = app;
        _isDebug = isDebug;
    }

    public void Handler()
    {
        _app.Run(async ctx =>
        {
            var exceptionFeature = ctx.Features.Get<IExceptionHandlerPathFeature>();
            // Every failure is reported as 400, whatever the exception type.
            ctx.Response.StatusCode = 400;
            ctx.Response.ContentType = "application/json";

            // This is null when the feature is missing, and the message then becomes "Unknown
            // error".
            var ex = exceptionFeature?.Error;
            var errorDetails = new ErrorResult(
                ctx.TraceIdentifier,
                "Server error",
                400,
                "https://tools.ietf.org/html/rfc7231#section-6.5.1",
                new Dictionary<string, string[]>
                {
                    ["main"] = [ex?.Message ?? "Unknown error"]
                },
                _isDebug ? ex?.StackTrace : null);
            await ctx.Response.WriteAsync(JsonSerializer.Serialize(errorDetails));
        });
    }
}
