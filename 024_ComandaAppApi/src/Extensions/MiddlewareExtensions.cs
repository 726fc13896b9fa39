/*
 * Adds the app's two custom middlewares. Requests pass through CultureMiddleware first and then
 * FirebirdMiddleware, in registration order.
 */
using ComandaApp.Api.Middleware;
using Microsoft.AspNetCore.Builder;

namespace ComandaApp.Api.Extensions;

public static class MiddlewareExtensions
{
    public static IApplicationBuilder UseCustomMiddlewares(this IApplicationBuilder app)
    {
        app.UseMiddleware<CultureMiddleware>();
        app.UseMiddleware<FirebirdMiddleware>();
        return app;
    }

}
