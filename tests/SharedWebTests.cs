/*
 * Runs shared ASP.NET Core pieces in memory. The exception-handling and version-header middleware
 * run through a test server, the model-state error factory through a built service provider, and
 * the request helpers against bare HttpContext objects. Each call to the get helper builds and
 * starts a new app, so the two requests in one test share no state.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Shared;
using Shared.Middlewares;

namespace Tests;

public class SharedWebTests
{
    private static async Task<HttpResponseMessage> get(bool isDebug, string path)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        var app = builder.Build();
        // The exception handler is registered ahead of the terminal handler, so it catches the
        // throw from "/fail".
        app.UseCustomExceptionHandler(isDebug);
        app.AddVersionHeader();
        app.Run(ctx => ctx.Request.Path == "/fail" ? throw new InvalidOperationException("boom") : ctx.Response.WriteAsync("ok"));
        await app.StartAsync();
        return await app.GetTestClient().GetAsync(path);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task PipelineAddsTheVersionAndTurnsExceptionsIntoErrorResults(bool isDebug)
    {
        var ok = await get(isDebug, "/");
        Assert.Equal("ok", await ok.Content.ReadAsStringAsync());
        // X-Version carries the version of the assembly that contains ExceptionHandler.
        Assert.Equal(typeof(ExceptionHandler).Assembly.GetName().Version!.ToString(), ok.Headers.GetValues("X-Version").Single());

        var failed = await get(isDebug, "/fail");
        Assert.Equal(HttpStatusCode.BadRequest, failed.StatusCode);
        Assert.Equal("application/json", failed.Content.Headers.ContentType!.MediaType);
        var error = JsonSerializer.Deserialize<ErrorResult>(await failed.Content.ReadAsStringAsync())!;
        Assert.Equal(400, error.Status);
        Assert.Equal(new[] { "boom" }, error.Errors["main"]);
        // The error body is a 400 JSON ErrorResult with the message under "main", and a stack
        // trace is included only in debug mode.
        Assert.Equal(isDebug, error.StackTrace is not null);
    }

    [Fact]
    public void ModelBindingErrorsBecomeOneJoinedMessage()
    {
        var services = new ServiceCollection().AddLogging();
        services.AddControllers().HandleModelBindingExceptions();
        var provider = services.BuildServiceProvider();
        var factory = provider.GetRequiredService<IOptions<ApiBehaviorOptions>>().Value.InvalidModelStateResponseFactory;
        var context = new ActionContext(new DefaultHttpContext { RequestServices = provider }, new RouteData(), new ActionDescriptor());

        // With no model errors the factory still returns a result, and its value is "Unknown
        // error".
        Assert.Equal("Unknown error", ((ObjectResult)factory(context)).Value);

        context.ModelState.AddModelError("Name", "Required");
        context.ModelState.AddModelError("Name", "Too long");
        var result = (ObjectResult)factory(context);

        Assert.Equal(400, result.StatusCode);
        // The messages for one key follow the key and a colon, joined by commas.
        Assert.Equal("Name: Required,Too long", result.Value);
    }

    [Fact]
    public async Task RequestHelpersReadTheClientAddressAndUploads()
    {
        var proxied = new DefaultHttpContext();
        proxied.Request.Headers["x-forwarded-for"] = "::ffff:10.1.2.3, 10.9.9.9";
        var direct = new DefaultHttpContext();
        direct.Connection.RemoteIpAddress = IPAddress.Parse("192.0.2.7");

        // The first forwarded address wins and its IPv4-mapped prefix is stripped; without the
        // header the connection address is used, and with neither the result is an empty string.
        Assert.Equal("10.1.2.3", proxied.GetRemoteIP());
        Assert.Equal("192.0.2.7", direct.GetRemoteIP());
        Assert.Equal("", new DefaultHttpContext().GetRemoteIP());

        var bytes = Encoding.UTF8.GetBytes("uploaded");
        var file = new FormFile(new MemoryStream(bytes), 0, bytes.Length, "f", "f.txt");
        Assert.Equal(bytes, await file.ReadEntireFile());
    }
}
