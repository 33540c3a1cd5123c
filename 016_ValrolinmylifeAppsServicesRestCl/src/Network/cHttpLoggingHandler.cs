/*
 * Logs each HTTP exchange at debug level before passing it on. For the request it logs the request
 * line, host, headers and text body; for the response it logs the status, headers, text body and
 * elapsed time. Every line is tagged with the request path. The handler sits between the
 * HttpClient built by cDebugRefitFactory and a fresh HttpClientHandler that performs the send.
 * Authorization values are masked. Bodies are logged only for text-like content and are indented
 * through cJsonFormatter. Each log call is awaited in turn, so the lines stay in order.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Valrolin.mylife.Apps.Services.RestCloud.Network.Utils;

#pragma warning disable 1591

namespace Valrolin.mylife.Apps.Services.RestCloud.Network
{
    internal class cHttpLoggingHandler : DelegatingHandler
    {
        private readonly iRestCloudLoggingInterface moLogger;

        /// <summary>
        /// These substrings are matched against the lowercased Content-Type value; for example,
        /// application/json; charset=utf-8 matches json.
        /// </summary>
        private readonly string[] maTypes = new[] { "html", "text", "xml", "json", "txt", "x-www-form-urlencoded" };

        /// <summary>
        /// The new HttpClientHandler becomes the inner handler that base.SendAsync forwards to.
        /// </summary>
        public cHttpLoggingHandler(iRestCloudLoggingInterface poRestCloudLoggingInterface) : base(new HttpClientHandler())
        {
            moLogger = poRestCloudLoggingInterface;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage poRequest, CancellationToken poCancellationToken)
        {
            // If the token is already cancelled, this delay ends the call with a cancellation
            // exception before anything is logged.
            await Task.Delay(1, poCancellationToken).ConfigureAwait(false);

            // Start time for the Duration line, which therefore covers request logging, the send
            // and response logging.
            var loStart = DateTime.Now;

            var loReq = poRequest;
            var loMsg = $"[{loReq.RequestUri.PathAndQuery} -  Request]"; await moLogger.LogDebug(this, $"{loMsg}========Request Start==========");
            await moLogger.LogDebug(this, $"{loMsg} {loReq.Method} {loReq.RequestUri.PathAndQuery} {loReq.RequestUri.Scheme}/{loReq.Version}");
            await moLogger.LogDebug(this, $"{loMsg} Host: {loReq.RequestUri.Scheme}://{loReq.RequestUri.Host}");

            // Output request headers
            foreach (var header in loReq.Headers)
            {
                // Authorization is compared in any letter case and its value is replaced by ***,
                // so bearer tokens are not written to the log.
                var ltValue = string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : string.Join(", ", header.Value);
                await moLogger.LogDebug(this, $"{loMsg} {header.Key}: {ltValue}");
            }

            // Output content headers
            if (loReq.Content != null)
            {
                foreach (var header in loReq.Content.Headers)
                {
                    await moLogger.LogDebug(this, $"{loMsg} {header.Key}: {string.Join(", ", header.Value)}");
                }

                // Describe request content based on request-headers and content-headers since content headers may be empty
                await moLogger.LogDebug(this, $"{loMsg} Content:");
                // StringContent is always read. Other bodies are read only when a Content-Type
                // header contains one of maTypes, which keeps binary payloads out of the log.
                if (loReq.Content is StringContent || IsTextBasedContentType(loReq.Headers) || IsTextBasedContentType(loReq.Content.Headers))
                {
                    var loContent = await loReq.Content.ReadAsStringAsync();
                    await moLogger.LogDebug(this, $"\n{string.Join("", cJsonFormatter.FormatJson(loContent).Cast<char>())}");
                }
            }

            // Start response logging...
            var loResponse = await base.SendAsync(poRequest, poCancellationToken).ConfigureAwait(false);

            await moLogger.LogDebug(this, $"{loMsg}==========Request End==========");

            // Logging request response 
            loMsg = $"[{loReq.RequestUri.PathAndQuery} - Response]";
            await moLogger.LogDebug(this, $"{loMsg}=========Response Start=========");

            // Status line, for example HTTPS/1.1 200 OK, built from the request scheme and the
            // response version, code and reason phrase.
            await moLogger.LogDebug(this, $"{loMsg} {loReq.RequestUri.Scheme.ToUpper()}/{loResponse.Version} {(int)loResponse.StatusCode} {loResponse.ReasonPhrase}");

            // Output response headers
            foreach (var header in loResponse.Headers)
            {
                await moLogger.LogDebug(this, $"{loMsg} {header.Key}: {string.Join(", ", header.Value)}");
            }

            // The response gets the same header dump and the same text-only content check as the
            // request.
            if (loResponse.Content != null)
            {
                foreach (var header in loResponse.Content.Headers)
                {
                    await moLogger.LogDebug(this, $"{loMsg} {header.Key}: {string.Join(", ", header.Value)}");
                }

                await moLogger.LogDebug(this, $"{loMsg} Content:");

                if (loResponse.Content is StringContent || IsTextBasedContentType(loResponse.Headers) || IsTextBasedContentType(loResponse.Content.Headers))
                {
                    var loContent = await loResponse.Content.ReadAsStringAsync();

                    await moLogger.LogDebug(this, $"\n{string.Join("", cJsonFormatter.FormatJson(loContent).Cast<char>())}");
                }
            }

            // Prints the elapsed TimeSpan since loStart; a quarter second prints as
            // 00:00:00.2500000.
            await moLogger.LogDebug(this, $"{loMsg} Duration: {DateTime.Now - loStart}");
            await moLogger.LogDebug(this, $"{loMsg}==========Response End==========");

            // The response is returned as received after logging.
            return loResponse;
        }

        /// <summary>
        /// Returns false when the header set has no Content-Type. Multiple values are joined with
        /// spaces and lowercased before the substring test.
        /// </summary>
        private bool IsTextBasedContentType(System.Net.Http.Headers.HttpHeaders headers)
        {
            if (!headers.TryGetValues("Content-Type", out var values))
                return false;

            var header = string.Join(" ", values).ToLowerInvariant();

            return maTypes.Any(t => header.Contains(t));
        }

    }
}
