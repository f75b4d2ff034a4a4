/*
 * Sets an X-Version response header to this assembly's version, then passes the request on down
 * the pipeline unchanged.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Shared.Middlewares;

sealed class AddVersionMiddleware
{
    /// <summary>
    /// Read once per process from the assembly that contains this class, and empty when it has no
    /// version.
    /// </summary>
    private static readonly string Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "";

    private RequestDelegate _next;
    
    public AddVersionMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    public async Task Invoke(HttpContext ctx)
    {
        // The header is set before the next middleware runs, because headers can no longer change
        // once the response has started.
        ctx.Response.Headers["X-Version"] = Version;
        await _next.Invoke(ctx);
    }
}
