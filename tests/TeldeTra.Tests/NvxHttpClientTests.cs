/*
 * Tests NvxHttpClient against a small in-process Kestrel server on 127.0.0.1. The server uses
 * HTTPS with a throwaway self-signed certificate, so the client must accept such a certificate.
 * The first test walks a whole session: probe, wrong login, a read without a session, the right
 * login, a read carrying the cookie, and a logout after which reads fail again. The second test
 * checks the body and content type PostJsonAsync sends, and how it turns each StatusId into
 * IsSuccess.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xunit;

namespace TeldeTra.Tests
{
    public class NvxHttpClientTests
    {
        /// <summary>
        /// Starts a small device on 127.0.0.1 over HTTPS with a self-signed certificate, as an NVX unit shows.
        /// </summary>
        private static async Task<(WebApplication App, string BaseUrl)> StartDeviceAsync(Action<WebApplication> mapRoutes)
        {
            // The certificate starts a day in the past so it is already valid when the client
            // connects, and it expires after the test.
            var certificate = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, 0, l => l.UseHttps(certificate)));
            var app = builder.Build();
            // Routes must be mapped before StartAsync, which is why the caller supplies them
            // through this callback.
            mapRoutes(app);
            await app.StartAsync();
            return (app, app.Urls.Single());
        }

        [Fact]
        public async Task Session_ProbeLogInReadAndLogOut_OverSelfSignedHttps()
        {
            // Requests are recorded in order: index 0 is the wrong-password login, 1 the correct
            // login and 2 the logout.
            var seen = new List<string>();
            var (app, baseUrl) = await StartDeviceAsync(device =>
            {
                device.MapGet("/userlogin.html", () => "login page");
                device.MapPost("/userlogin.html", async (HttpContext ctx) =>
                {
                    var form = await ctx.Request.ReadFormAsync();
                    seen.Add($"{ctx.Request.ContentType} {ctx.Request.Headers.Origin} {ctx.Request.Headers.Referer}");
                    if (form["passwd"] != "secret")
                        return Results.StatusCode(403);
                    ctx.Response.Cookies.Append("session", "abc");
                    return Results.Ok();
                });
                // Echoes the cookie value back, so the test sees which session the client sent.
                device.MapGet("/Device/DeviceInfo", (HttpContext ctx) => ctx.Request.Cookies.TryGetValue("session", out var id)
                    ? Results.Text("{\"Session\":\"" + id + "\"}")
                    : Results.StatusCode(401));
                // This device drops the connection on logout; the client must end the session all the same.
                device.MapGet("/logout", (HttpContext ctx) => { seen.Add("logout"); ctx.Abort(); });
            });
            // Stops and disposes the server when the test ends, even if an assertion fails.
            await using var _ = app;
            using var client = new NvxHttpClient(Logger.None) { BaseUrl = baseUrl };

            Assert.Equal(HttpStatusCode.OK, (await client.GetLoginPageAsync()).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await client.PostFormAsync("/userlogin.html", "login=admin&passwd=wrong", baseUrl)).StatusCode);
            // Without a session cookie the server answers 401. GetJsonAsync throws on that status,
            // unlike PostFormAsync, which returned the 403 above as a response.
            await Assert.ThrowsAsync<HttpRequestException>(() => client.GetJsonAsync("/Device/DeviceInfo"));

            Assert.Equal(HttpStatusCode.OK, (await client.PostFormAsync("/userlogin.html", "login=admin&passwd=secret", baseUrl)).StatusCode);
            // The correct login sends a UTF-8 form content type, Origin set to the base URL (which
            // has no trailing slash), and Referer set to the login page.
            Assert.Equal($"application/x-www-form-urlencoded; charset=utf-8 {baseUrl} {baseUrl}/userlogin.html", seen[1]);
            Assert.Equal("{\"Session\":\"abc\"}", await client.GetJsonAsync("/Device/DeviceInfo"));

            // The server aborts the connection on logout, yet LogoutAsync must still complete
            // without throwing.
            await client.LogoutAsync();
            Assert.Equal("logout", seen[2]);
            // The server would still accept "abc", since it only checks that a cookie is present.
            // The 401 therefore shows that the client stopped sending the session cookie after
            // logout.
            await Assert.ThrowsAsync<HttpRequestException>(() => client.GetJsonAsync("/Device/DeviceInfo"));
        }

        [Fact]
        public async Task PostJsonAsync_SendsPayloadAsJson_AndReadsEachResult()
        {
            string? posted = null;
            var (app, baseUrl) = await StartDeviceAsync(device => device.MapPost("/Device/DeviceSpecific", async (HttpContext ctx) =>
            {
                // Captures the content type and the raw body as one string, so both can be
                // compared in a single assertion.
                posted = $"{ctx.Request.ContentType} {await new StreamReader(ctx.Request.Body).ReadToEndAsync()}";
                // The three results have StatusId 0, 2 and -1. The last two lack Path and
                // Property, so parsing must tolerate missing fields.
                return Results.Text("{\"Actions\":[{\"Operation\":\"SetPartial\",\"TargetObject\":\"DeviceSpecific\",\"Results\":["
                    + "{\"Path\":\"Device.DeviceSpecific\",\"Property\":\"LedsEnabled\",\"StatusId\":0,\"StatusInfo\":\"OK\"},"
                    + "{\"StatusId\":2},{\"StatusId\":-1}]}]}", "application/json");
            }));
            await using var _ = app;
            using var client = new NvxHttpClient(Logger.None) { BaseUrl = baseUrl };

            var response = await client.PostJsonAsync("/Device/DeviceSpecific", new { Device = new { DeviceSpecific = new { LedsEnabled = false } } });

            // The anonymous object keeps its PascalCase names; no camelCase conversion is applied.
            Assert.Equal("application/json; charset=utf-8 {\"Device\":{\"DeviceSpecific\":{\"LedsEnabled\":false}}}", posted);
            var results = response.Actions.Single().Results;
            Assert.Equal("LedsEnabled", results[0].Property);
            // IsSuccess is true for StatusId 0 and 2 and false for -1, so it is not simply
            // StatusId equal to 0.
            Assert.Equal(new[] { true, true, false }, results.Select(r => r.IsSuccess));
        }
    }
}
