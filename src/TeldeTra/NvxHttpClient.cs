using TeldeTra.Models;
using Serilog;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace TeldeTra
{
    /// <summary>
    /// Handles HTTPS communication with the NVX device REST API.
    ///
    /// Auth model: cookie-based session auth.
    /// CookieContainer automatically stores and resends the cookie with each request.
    /// </summary>
    internal class NvxHttpClient : IDisposable
    {
        private readonly HttpClient      _http;
        private readonly ILogger         _log;
        /// <summary>
        /// Only the handler built by the logger-only constructor is wired to this container.
        /// </summary>
        private readonly CookieContainer _cookies = new CookieContainer();

        /// <summary>
        /// Paths are appended verbatim, so this should be an absolute URL without a trailing slash,
        /// since every path starts with "/". ClearCookies also parses it as a Uri.
        /// </summary>
        internal string BaseUrl { get; set; } = string.Empty;

        internal NvxHttpClient(ILogger logger)
        {
            _log = logger.ForContext<NvxHttpClient>();

            var handler = new HttpClientHandler
            {
                CookieContainer               = _cookies,
                UseCookies                    = true,
                // Self-signed device cert — accept all server certificates.
                ServerCertificateCustomValidationCallback = (_, _, _, _) => true
            };
            _http = new HttpClient(handler);
        }

        /// <summary>
        /// Construct with a caller-supplied <see cref="HttpMessageHandler"/>.
        /// </summary>
        internal NvxHttpClient(ILogger logger, HttpMessageHandler handler)
        {
            _log = logger.ForContext<NvxHttpClient>();
            _http = new HttpClient(handler);
        }

        /// <summary>
        /// HTTPS GET for any device endpoint. Returns the raw response body.
        /// The session cookie is sent automatically by CookieContainer.
        /// </summary>
        internal async Task<string> GetJsonAsync(string path)
        {
            string url = BaseUrl + path;
            _log.Debug("GET {Url}", url);

            var response = await _http.GetAsync(url).ConfigureAwait(false);
            // Runs before the status check so cookie refreshes on error responses are still
            // logged.
            RefreshAuthCookie(response);
            // A non-2xx status throws here and the body is never read.
            response.EnsureSuccessStatusCode();

            string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            _log.Debug("GET {Url} responded {StatusCode}", url, (int)response.StatusCode);
            return json;
        }

        /// <summary>
        /// HTTPS POST for any device endpoint.
        /// Returns the deserialized ActionResponse from the response body.
        /// </summary>
        internal async Task<ActionResponse> PostJsonAsync(string path, object payload)
        {
            string url  = BaseUrl + path;
            string json = JsonSerializer.Serialize(payload);
            _log.Debug("POST {Url} payload={Payload}", url, json);

            var content  = new StringContent(json, Encoding.UTF8, "application/json");
            var response = await _http.PostAsync(url, content).ConfigureAwait(false);
            RefreshAuthCookie(response);
            response.EnsureSuccessStatusCode();

            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            _log.Debug("POST {Url} responded {StatusCode}", url, (int)response.StatusCode);
            // A literal "null" body deserializes to null and becomes an empty response. An empty
            // or malformed body throws JsonException.
            return JsonSerializer.Deserialize<ActionResponse>(body) ?? new ActionResponse();
        }

        /// <summary>
        /// HTTPS POST using application/x-www-form-urlencoded encoding - the format
        /// the NVX web UI uses when submitting the login form.
        ///
        /// Returns the raw HttpResponseMessage so the caller can inspect the result.
        /// </summary>
        internal async Task<HttpResponseMessage> PostFormAsync(string path, string formData, string host)
        {
            string url = BaseUrl + path;
            _log.Debug("POST (form) {Url}", url);

            // The request is disposed after sending. The returned response is not, so the caller
            // owns it.
            using var request       = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content         = new StringContent(formData, Encoding.UTF8, "application/x-www-form-urlencoded");
            // The Referer is built by appending "/userlogin.html", so host needs scheme and
            // authority with no trailing slash.
            request.Headers.Add("Origin",  host);
            request.Headers.Add("Referer", host + "/userlogin.html");

            // There is no status check here, so the caller decides what counts as a successful
            // login.
            return await _http.SendAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// HTTPS GET to fetch the login page - serves as a reachability probe.
        /// Returns the raw HttpResponseMessage so the caller can inspect
        /// the status code.
        /// </summary>
        internal async Task<HttpResponseMessage> GetLoginPageAsync()
        {
            string url = BaseUrl + "/userlogin.html";
            _log.Debug("GET login page {Url}", url);
            return await _http.GetAsync(url).ConfigureAwait(false);
        }

        /// <summary>
        /// HTTPS GET to the NVX logout endpoint.
        /// Clears cookies locally after issuing the request.
        /// </summary>
        internal async Task LogoutAsync()
        {
            string url = BaseUrl + "/logout";
            _log.Debug("GET logout {Url}", url);

            // Failures are swallowed so the local cookies are always cleared.
            try
            {
                await _http.GetAsync(url).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _log.Warning(ex, "Logout request failed — clearing cookies locally");
            }

            ClearCookies();
        }

        /// <summary>
        /// Logs when a response carries a refreshed session cookie.
        /// The cookie itself is stored by CookieContainer.
        /// </summary>
        private void RefreshAuthCookie(HttpResponseMessage response)
        {
            if (response.Headers.Contains("Set-Cookie"))
                _log.Debug("Cookie refresh received from {Url}", response.RequestMessage?.RequestUri);
        }

        /// <summary>
        /// Expires all cookies stored for the current device BaseUrl origin.
        /// </summary>
        private void ClearCookies()
        {
            // new Uri would throw on an empty string.
            if (string.IsNullOrEmpty(BaseUrl)) return;
            var uri = new Uri(BaseUrl);
            foreach (Cookie cookie in _cookies.GetCookies(uri))
                cookie.Expired = true;
        }

        /// <summary>
        /// Also disposes the handler, whether built here or supplied by the caller.
        /// </summary>
        public void Dispose() => _http.Dispose();
    }
}
