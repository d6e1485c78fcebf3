/*
 * Runs one session against a device from the command line: it checks that the login page answers,
 * logs in with a URL-encoded form, reads three device objects and logs some of their fields, flips
 * the LED setting by posting a partial JSON tree, then logs out. The reads and the change are made
 * only after a successful login. The exit code is 0 only when every result the device reports for
 * the change is a success, and 1 when the device does not answer, refuses the login, or reports
 * any failed result.
 */
using Serilog;
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using TeldeTra;
using TeldeTra.Models;

namespace NvxExample
{
    /// <summary>
    /// Drives the library as a caller would: probe the device, log in, read it, change a setting, log out.
    /// Usage: NvxExample BASE_URL USER PASSWORD
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main(string[] args)
        {
            Log.Logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Console().CreateLogger();
            string baseUrl = args[0];
            using var client = new NvxHttpClient(Log.Logger) { BaseUrl = baseUrl };

            // Only the probe is guarded: an HttpRequestException here means the device could not
            // be reached, so the program stops with 1. Failures in later calls propagate as
            // exceptions.
            try
            {
                var probe = await client.GetLoginPageAsync();
                Log.Information("Login page answered {StatusCode}", (int)probe.StatusCode);
            }
            catch (HttpRequestException ex)
            {
                Log.Error(ex, "The device at {BaseUrl} does not answer", baseUrl);
                return 1;
            }

            // Escaping keeps a user or password containing & or = from splitting the form; for
            // example "a&b" is sent as "a%26b".
            string form = $"login={Uri.EscapeDataString(args[1])}&passwd={Uri.EscapeDataString(args[2])}";
            // The third argument is the base URL; in the tests, a login posted this way carries it
            // as Origin and, with the page path, as Referer.
            var login = await client.PostFormAsync("/userlogin.html", form, baseUrl);
            // A refused login comes back as a response with an error status (403 in the tests),
            // not as an exception, so the status is checked here.
            if (!login.IsSuccessStatusCode)
            {
                Log.Error("The device refused the login: {StatusCode}", (int)login.StatusCode);
                return 1;
            }

            var info         = await ReadAsync<DeviceInformation>(client, "DeviceInfo");
            var capabilities = await ReadAsync<DeviceCapabilities>(client, "DeviceCapabilities");
            var specific     = await ReadAsync<DeviceSpecific>(client, "DeviceSpecific");
            Log.Information("Model {Model}, serial {SerialNumber}, firmware {DeviceVersion}",
                info.Model, info.SerialNumber, info.DeviceVersion);
            Log.Information("HDMI inputs {HdmiInputs}, HDMI outputs {HdmiOutputs}",
                capabilities.PortConfig.NumberOfHdmiInputs, capabilities.PortConfig.NumberOfHdmiOutputs);
            Log.Information("DeviceReady {DeviceReady}, LedsEnabled {LedsEnabled}", specific.DeviceReady, specific.LedsEnabled);

            // Null and false both become true, and only true becomes false. Serialized, this sends
            // {"Device":{"DeviceSpecific":{"LedsEnabled":...}}}.
            var change   = new { Device = new { DeviceSpecific = new { LedsEnabled = specific.LedsEnabled != true } } };
            var response = await client.PostJsonAsync("/Device/DeviceSpecific", change);
            // Results from all actions are flattened into one list. If the device reports none,
            // All below returns true and the exit code is 0.
            var results  = response.Actions.SelectMany(a => a.Results).ToList();
            foreach (var result in results)
                Log.Information("{Path} {Property}: IsSuccess {IsSuccess}, {StatusInfo}",
                    result.Path, result.Property, result.IsSuccess, result.StatusInfo);

            await client.LogoutAsync();
            Log.Information("Logged out");
            return results.All(r => r.IsSuccess) ? 0 : 1;
        }

        /// <summary>
        /// Reads /Device/NAME, whose reply wraps the object as {"Device":{"NAME":{...}}}.
        /// </summary>
        private static async Task<T> ReadAsync<T>(NvxHttpClient client, string name)
        {
            // The reply for name "DeviceInfo" looks like {"Device":{"DeviceInfo":{...}}}.
            // GetProperty throws KeyNotFoundException if either wrapper level is missing, and a
            // JSON null inside deserializes to null despite the !.
            string json = await client.GetJsonAsync("/Device/" + name);
            using var document = JsonDocument.Parse(json);
            return document.RootElement.GetProperty("Device").GetProperty(name).Deserialize<T>()!;
        }
    }
}
