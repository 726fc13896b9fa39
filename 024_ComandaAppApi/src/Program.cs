/*
 * Program entry point that builds the web host and its request pipeline. It registers services
 * through AddApiServices and maps an anonymous health check endpoint. Swagger is enabled only in
 * Development. The custom middlewares come first, followed by HTTPS redirection, CORS,
 * authentication and authorization, and finally the controllers.
 */
using ComandaApp.Api.Extensions;
using ComandaApp.Api.Security.Token;
using System.Security.Claims;

namespace ComandaApp.Api
{
    public class Program
    {
        private static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            builder.Services.AddApiServices(builder.Configuration);

            var app = builder.Build();

            // Healthy maps to 200 and Unhealthy to 503, while Degraded keeps its default mapping.
            // AllowAnonymous keeps the endpoint reachable without a token.
            app.MapHealthChecks("api/health", new Microsoft.AspNetCore.Diagnostics.HealthChecks.HealthCheckOptions
            {
                AllowCachingResponses = false,
                ResultStatusCodes =
                {
                    [Microsoft.Extensions.Diagnostics.HealthChecks.HealthStatus.Healthy] = StatusCodes.Status200OK,
                    [Microsoft.Extensions.Diagnostics.HealthChecks.HealthStatus.Unhealthy] = StatusCodes.Status503ServiceUnavailable,
                }
            }).AllowAnonymous();

            if (app.Environment.IsDevelopment())
            {
                app.UseSwagger();
                app.UseSwaggerUI();
            }

            // Middleware runs in the order it is added, so the custom middlewares see each request
            // before authentication and authorization.
            app.UseCustomMiddlewares();

            app.UseHttpsRedirection();
            // This relies on a CORS policy registered under the name "AllowAll".
            app.UseCors("AllowAll");
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapControllers();

            app.Run();
        }
    }
}
