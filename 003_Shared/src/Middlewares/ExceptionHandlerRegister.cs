/*
 * Plugs the JSON error branch from ExceptionHandler into the pipeline's exception handler, and
 * isDebug decides whether stack traces are sent.
 */
using Microsoft.AspNetCore.Builder;

namespace Shared.Middlewares;

public static class ExceptionHandlerRegister
{
    public static IApplicationBuilder UseCustomExceptionHandler(this IApplicationBuilder app, bool isDebug)
    {
        return app.UseExceptionHandler(appBuilder => new ExceptionHandler(appBuilder, isDebug).Handler());
    }
}
