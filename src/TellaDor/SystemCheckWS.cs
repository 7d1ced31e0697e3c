/*
 * Runs a blocking HTTP GET against the SystemCheck_URL setting with a ten-second timeout and turns
 * the JSON reply into a WSResult. The reply's returnCode goes through the ErrorResolver, and the
 * optional message text is used when present. A missing URL and any failure on the way, such as a
 * timeout, a non-JSON body or a missing returnCode, all yield a result built on Refused.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using TellaDor.Configuration;
using TellaDor.Exceptions;

namespace TellaDor
{
    public class SystemCheckWS
    {
        private const int Refused = 2;
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly IConfiguration _configuration;
        private readonly ErrorResolver _errorResolver;

        public SystemCheckWS(IConfiguration configuration, ErrorResolver errorResolver)
        {
            _configuration = configuration;
            _errorResolver = errorResolver;
        }

        public WSResult SynchronousExecution()
        {
            string url;
            if (!_configuration.TryGetValue("SystemCheck_URL", out url) || string.IsNullOrEmpty(url))
            {
                return new WSResult(Refused, "No SystemCheck_URL in the settings", _errorResolver.Resolve(Refused));
            }
            try
            {
                using (HttpClient client = new HttpClient { Timeout = Timeout })
                using (HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url)))
                {
                    // The status code is not checked, so an error page is parsed like any reply
                    // and fails at parsing if it is not JSON.
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    using (JsonDocument answer = JsonDocument.Parse(body))
                    {
                        int returnCode = answer.RootElement.GetProperty("returnCode").GetInt32();
                        JsonElement message;
                        // A message that is JSON null gives null here and the resolved text is
                        // used instead; a non-string message throws and ends in the catch.
                        string text = answer.RootElement.TryGetProperty("message", out message) ? message.GetString() : null;
                        return new WSResult(returnCode, _errorResolver.Resolve(returnCode), text ?? _errorResolver.Resolve(returnCode));
                    }
                }
            }
            catch (Exception e)
            {
                return new WSResult(Refused, e.Message, _errorResolver.Resolve(Refused));
            }
        }
    }
}
