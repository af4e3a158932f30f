/*
 * Sends prepared requests through one HttpClient owned by a lazily created singleton.
 * SetBearerToken and SetClientToken change that client's default headers, so they affect all later
 * calls made with it. ExecuteRequest casts the request to URLRequest and routes it to GetAsync or
 * PostAsync. When an override token is given, that call uses a new client that carries only that
 * Bearer header and not the API header.
 */
using com.albedex.velmevex.Core;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading.Tasks;


namespace com.albedex.velmevex.HTTP
{
    public class RestService
    {
        private static RestService pInstance;

        private HttpClient _client;

        private RestService()
        {
            _client = new HttpClient();
        }

        public static RestService GetInstance()
        {
            if (pInstance == null)
            {
                pInstance = new RestService();
            }
            return pInstance;
        }

        /// <summary>
        /// Rebuilds the token from the decoded old one: the first four slots are replaced and any
        /// further parts are kept. For example, an old token decoding to u|p|c|X|extra, with new
        /// values a, b and c2, becomes a|b|c2|COMAPP|extra. The result is Base64-encoded and set
        /// both as APPWorkSpace.BearerToken and as the shared Bearer header.
        /// </summary>
        public void SetBearerToken(string username, string password, string cityCode, string oldToken)
        {
            // prelevo da oldToken, ne faccio lo splits su tutti i termini. = username, password, cityname, source (9997, COMAPP!)
            var split = new List<string>();
            if (oldToken != null)
                split.AddRange(ConvertManager.Base64Decode(oldToken).Split('|'));
            // Padding to four makes the fixed slots exist when oldToken is null or has fewer
            // parts. A null slot joins as empty text.
            while (split.Count < 4)
                split.Add(null);

            string plainToken;
            plainToken = "";
            // sostituisco i valori ottenuti da username, password, cityCode e valoriC
            split[0] = username;
            split[1] = password;
            split[2] = cityCode;
            split[3] = "COMAPP";

            for (int i = 0; i < split.Count; i++)
            {
                if (i > 0)
                    plainToken += "|";

                plainToken += split[i];
            }

            APPWorkSpace.BearerToken = ConvertManager.ToBase64String(plainToken);
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", APPWorkSpace.BearerToken);
        }

        public void SetBearerToken(string token)
        {
            APPWorkSpace.BearerToken = token;
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", APPWorkSpace.BearerToken);
        }

        public void SetClientToken(string token)
        {
            // Removing the header first leaves a single API value, because Add on an existing
            // header would append a second value.
            _client.DefaultRequestHeaders.Remove("API");
            _client.DefaultRequestHeaders.Add("API", token);
        }

        public async Task<RestServiceResponse> ExecuteRequest(IHTTPRequest httpRequest, string OverrideTokenForRequest)
        {
            // The cast throws for any IHTTPRequest that is not a URLRequest. A method other than
            // Get or Post yields null rather than a response.
            URLRequest URLRequest = (URLRequest)httpRequest;

            if (URLRequest.Method == RestServiceRequestMethod.Get)
            {
                return await GetAsync(URLRequest.URL, URLRequest.Parameters, OverrideTokenForRequest);
            }
            else if (URLRequest.Method == RestServiceRequestMethod.Post)
            {
                return await PostAsync(URLRequest.URL, URLRequest.Parameters, OverrideTokenForRequest);
            }

            return null;
        }

        private async Task<RestServiceResponse> GetAsync(string URL, Dictionary<string, string> Parameters, string OverrideTokenForRequest)
        {
            var response = new RestServiceResponse();
            // The URL is used as a composite format string. Parameter values fill {0}, {1} and so
            // on in dictionary enumeration order, and the keys are ignored. A URL with more
            // placeholders than values throws FormatException.
            var uri = new Uri(string.Format(URL, Parameters.Values.ToArray()));

            HttpClient client = null;
            if (string.IsNullOrEmpty(OverrideTokenForRequest))
                client = _client;
            else
            {
                // A token override gets its own client, so the shared client's default headers
                // stay unchanged for other callers.
                client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", OverrideTokenForRequest);
            }
            // A client made for this request alone is released with it.
            using var ownClient = client != _client ? client : null;

            var httpresponse = await client.GetAsync(uri);
            // A failure status leaves ContentString null. Unlike PostAsync, the body of an error
            // reply is not read.
            if (httpresponse.IsSuccessStatusCode)
            {
                response.Success = true;
                response.ContentString = await httpresponse.Content.ReadAsStringAsync();

            }
            else
                response.Success = false;

            return response;
        }

        private async Task<RestServiceResponse> PostAsync(string URL, Dictionary<string, string> Parameters, string OverrideTokenForRequest)
        {
            var response = new RestServiceResponse();

            var uri = new Uri(URL);

            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

            foreach (string key in Parameters.Keys)
            {
                items.Add(new KeyValuePair<string, string>(key, Parameters[key]));
            }

            // The fields are sent as application/x-www-form-urlencoded, in the dictionary's
            // enumeration order.
            FormUrlEncodedContent formContent = new FormUrlEncodedContent(items);

            HttpClient client = null;
            if (string.IsNullOrEmpty(OverrideTokenForRequest))
                client = _client;
            else
            {
                client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", OverrideTokenForRequest);
            }
            // A client made for this request alone is released with it.
            using var ownClient = client != _client ? client : null;

            // The request asks for HTTP/2, and the default version policy lets the connection fall
            // back to a lower version.
            var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Version = new System.Version("2.0"),
                Content = formContent
            };

            var httpresponse = await client.SendAsync(request);
            if (httpresponse.IsSuccessStatusCode)
            {
                response.Success = true;

            }
            else
                response.Success = false;

            // The body is read for any status, so callers can also decode server messages from
            // failed posts.
            response.ContentString = await httpresponse.Content.ReadAsStringAsync();

            return response;
        }
    }

    /// <summary>
    /// Success is true only for status codes 200 to 299. ContentString is null after a failed GET
    /// but filled after any POST.
    /// </summary>
    public class RestServiceResponse
    {
        public bool Success { get; set; }

        public string ContentString { get; set; }
    }
}
