/*
 * Replaces MVC's automatic invalid-model response with a 400 whose body is one plain string naming
 * each invalid field and its messages. That string is also logged as a warning.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Shared.Middlewares;

public static class MvcModelBindingError
{
    public static IMvcBuilder HandleModelBindingExceptions(this IMvcBuilder builder)
    {
        builder.ConfigureApiBehaviorOptions(o =>
        {
            o.InvalidModelStateResponseFactory = ctx =>
            {
                // The logger is resolved from the request's own service provider on every invalid
                // request.
                var logger = ctx.HttpContext.RequestServices.GetRequiredService<ILogger<IMvcBuilder>>();

                // When the overall state is not Invalid, a fixed "Unknown error" text is returned
                // and nothing is logged.
                if (ctx.ModelState.ValidationState != Microsoft.AspNetCore.Mvc.ModelBinding.ModelValidationState.Invalid)
                {
                    return new ObjectResult("Unknown error") { StatusCode = 400 };
                }
                
                // For example, Name with two errors and Age with one gives "Name: Required,Too
                // long, Age: Out of range". Fields are joined with a comma and a space, and
                // messages within a field with a bare comma.
                var errors = string.Join(", ", ctx.ModelState
                    .Where(p => p.Value?.ValidationState == Microsoft.AspNetCore.Mvc.ModelBinding.ModelValidationState.Invalid)
                    .Select(p => $"{p.Key}: {string.Join(",", p.Value!.Errors.Select(c => c.ErrorMessage))}"));

                logger.LogWarning("{0}: {1} -> {2}", ctx.HttpContext.Request.Method, ctx.HttpContext.Request.Path, errors);

                return new ObjectResult(errors) { StatusCode = 400 };
            };
        });

        return builder;
    }
}
