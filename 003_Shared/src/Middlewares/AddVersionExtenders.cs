/*
 * Adds the middleware that stamps every response with an X-Version header.
 */
using Microsoft.AspNetCore.Builder;

namespace Shared.Middlewares;

public static class AddVersionExtenders
{
    public static void AddVersionHeader(this IApplicationBuilder app) => app.UseMiddleware<AddVersionMiddleware>();
}
