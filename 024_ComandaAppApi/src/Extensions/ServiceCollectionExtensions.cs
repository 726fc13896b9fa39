/*
 * AddApiServices wires up the whole API layer in one call. It adds MVC with a global exception
 * filter, Swagger with a Bearer scheme, an open CORS policy and JWT authentication. It also
 * registers typed HTTP clients for the two address lookup services, then logging, infrastructure,
 * application and token services, and two Firebird health checks. The configuration is passed
 * down, so the JWT key and the Firebird connection string are read at registration time.
 */
using ComandaApp.Api.Filters;
using ComandaApp.Application;
using ComandaApp.Domain.ExternalServices;
using ComandaApp.Domain.Security.Tokens;
using ComandaApp.Infrastructure;
using ComandaApp.Infrastructure.ExternalServices.RepublicaVirtual;
using ComandaApp.Infrastructure.ExternalServices.ViaCep;
using ComandaApp.Infrastructure.Persistence.Context;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Http;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi.Models;
using System.Text;

namespace ComandaApp.Api.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddApiServices(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddHttpClient();
        services.AddHttpContextAccessor();
        AddControllersConfiguration(services);
        AddSwaggerConfiguration(services);
        AddCorsConfiguration(services);

        AddAuthenticationJWTConfiguration(services, configuration);

        // ✅ Registrar HttpClient para Republica Virtual
        services.AddHttpClient<IRepublicaVirtualService, RepublicaVirtualService>(client =>
        {
            // Each typed client gets its own 30-second timeout. A lookup that takes longer is
            // cancelled, and the caller sees a TaskCanceledException.
            client.Timeout = TimeSpan.FromSeconds(30);
        });

        // 🎯 Registrar HttpClient para ViaCep
        services.AddHttpClient<IViaCepService, ViaCepService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(30);
        });

        services.AddSystemLogging(configuration);
        services.AddInfrastructure(configuration);
        services.AddApplicationServices();
        AddTokenServices(services);

        AddFiltersConfiguration(services);
        AddHealthCheck(services, configuration);
        return services;
    }

    public static IServiceCollection AddAuthenticationJWTConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // The key is read at registration, so a missing "Settings:Jwt:SigningKey" hands null to
        // GetBytes below and fails at startup rather than on the first request.
        var signingConfinguration = configuration.GetValue<string>("Settings:Jwt:SigningKey")!;
        services.AddAuthentication(config =>
        {
            config.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
            config.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
        }).AddJwtBearer(config =>
        {
            // With issuer and audience not checked, only the signature and the lifetime decide
            // validity. A zero ClockSkew rejects a token the moment its expiry passes, instead of
            // after the default five-minute grace.
            config.TokenValidationParameters = new TokenValidationParameters
            {
                ValidateIssuer = false,
                ValidateAudience = false,
                ClockSkew = new TimeSpan(0),
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(signingConfinguration))
            };
        });

        return services;
    }

    private static IServiceCollection AddControllersConfiguration(this IServiceCollection services)
    {
        services.AddControllers();

        services.AddEndpointsApiExplorer();

        services.AddMvc(options =>
        {
            // Adding the filter by type makes MVC build it for each use and fill its ILogger and
            // ISystemLogger arguments from the container. It applies to every controller action.
            options.Filters.Add(typeof(ExceptionFilter));
        });

        return services;
    }

    private static IServiceCollection AddSwaggerConfiguration(this IServiceCollection services)
    {
        services.AddSwaggerGen(config =>
        {
            // The "Bearer" definition and the requirement below make Swagger UI offer an Authorize
            // box and send its value in the Authorization header. Because the type is ApiKey, the
            // user must type the "Bearer " prefix, as the description says.
            config.SwaggerDoc("v1", new OpenApiInfo { Version = "v1", Title = "ComandaApp API", Description = "API para gerenciamento de comandas e consumos." });
            config.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
            {
                Name = "Authorization",
                Description = @"JWT Authorization header using the Bearer scheme.
                    Enter 'Bearer' [space] and then your token in the text input below.
                    Example: 'Bearer 12345abcdef'",
                In = ParameterLocation.Header,
                Scheme = "Bearer",
                Type = SecuritySchemeType.ApiKey
            });

            config.AddSecurityRequirement(new OpenApiSecurityRequirement
                {
                    {
                        new OpenApiSecurityScheme
                        {
                            // This Id must match the name given to AddSecurityDefinition
                            // ("Bearer"), or the requirement refers to no scheme.
                            Reference = new OpenApiReference
                            {
                                Type = ReferenceType.SecurityScheme,
                                Id = "Bearer"
                            },
                            Scheme = "oauth2",
                            Name = "Bearer",
                            In = ParameterLocation.Header,
                        },
                        new List<string>()
                    }
                }
            );
        });

        return services;
    }

    private static IServiceCollection AddFiltersConfiguration(this IServiceCollection services)
    {
        services.AddScoped<ExceptionFilter>();
        return services;
    }

    private static IServiceCollection AddTokenServices(this IServiceCollection services)
    {
        // One TokenProvider instance is created per request scope.
        services.AddScoped<ITokenProvider, Security.Token.TokenProvider>();

        return services;
    }

    private static IServiceCollection AddCorsConfiguration(this IServiceCollection services)
    {
        services.AddCors(options =>
        {
            // Any origin, method and header is accepted, but only where the pipeline or an
            // endpoint names the "AllowAll" policy.
            options.AddPolicy("AllowAll", builder =>
            {
                builder
                    .AllowAnyOrigin()
                    .AllowAnyMethod()
                    .AllowAnyHeader();
            });
        });

        return services;
    }

    private static IServiceCollection AddHealthCheck(this IServiceCollection services, IConfiguration configuration)
    {
        // One check goes through the EF Core context's CanConnectAsync, and the other uses a raw
        // driver connection and query. A failureStatus of default (null) makes a failed check
        // report Unhealthy.
        services.AddHealthChecks()
            .AddDbContextCheck<ConsumerDbContext>("firebird_ef", 
            failureStatus: default,
            tags: null,
            customTestQuery: (context, cancellationToken) => context.Database.CanConnectAsync(cancellationToken)
            )
            .AddCheck("firebird_connection", () =>
            {
                try
                {
                    // A new connection is opened and disposed on each check run, using the
                    // "FirebirdConnection" connection string.
                    using var connection = new FirebirdSql.Data.FirebirdClient.FbConnection(configuration.GetConnectionString("FirebirdConnection"));
                    connection.Open();
                    using var command = connection.CreateCommand();
                    // RDB$DATABASE holds exactly one row, so a working connection returns 1 here.
                    command.CommandText = "SELECT 1 FROM RDB$DATABASE";
                    var result = command.ExecuteScalar();
                    return result != null ? HealthCheckResult.Healthy("Firebird connection is healthy") : HealthCheckResult.Unhealthy("Firebird connection returned null");
                }
                catch (System.Exception ex)
                {
                    // Any exception, such as an unreachable server or a bad connection string,
                    // becomes an Unhealthy result that carries the exception, instead of escaping
                    // the check.
                    return HealthCheckResult.Unhealthy("Firebird connection failed", ex);
                }
            });

        return services;
    }
}
