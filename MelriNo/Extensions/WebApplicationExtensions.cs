/*
 * Adds the request pipeline steps used by Program: a filter that serves only local callers,
 * Swagger when configured, and then HTTPS redirection, authentication, CORS, authorization and
 * controller mapping in that order. Each method returns the app and skips its work when the app is
 * null.
 */
using Hangfire.Common;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using MelviTec.Domain.ConfigurationOptions;
using MelviTec.Domain.Entities;
using MelviTec.Infrastructure.Handlers;
using System;


namespace MelriNo.Extensions
{
    internal static class WebApplicationExtensions
    {
        internal static WebApplication UseRemoteIpMiddleware(this WebApplication app)
        {


            if (app != null)
            {
                app.Use(async (context, next) =>
                {
                    // A request continues only when it comes from a loopback address or has no
                    // known remote address; any other caller has its connection closed without
                    // next being called, so no later middleware or controller runs.
                    if (context.Connection.RemoteIpAddress == null ||
                       System.Net.IPAddress.IsLoopback(context.Connection.RemoteIpAddress)) 
                    {
                        await next();
                        return;
                    }

                    context.Connection.RequestClose();
                });
            }
            return app;
        }

        internal static WebApplication UseSwaggerIfNeccesary(this WebApplication app)
        {
            if (app != null)
            {
                var settings = app.Services.GetRequiredService<IOptions<MachineSettingsOptions>>();
                if (settings != null)
                {
                    var machineSettings = settings.Value;
                    if (machineSettings != null && machineSettings.ShowSwagger)
                    {
                        app.UseSwagger();
                        app.UseSwaggerUI();
                    }
                }
            }
            return app;
        }

        /// <summary>
        /// Authentication must run before authorization so that [Authorize] sees the API-key
        /// identity, and the CORS policy is applied between the two.
        /// </summary>
        internal static WebApplication UseRequirredToPipeline(this WebApplication app)
        {
            if (app != null)
                app.UseHttpsRedirection();
            if (app != null)
                app.UseAuthentication();
            if (app != null)
                app.UseCors("AllowAll");
            if (app != null)
                app.UseAuthorization();
            if (app != null)
                app.MapControllers();

            return app;
        }
    }
}
