/*
 * Runs the request cycle shared by the call classes. A subclass builds the request in Prepare,
 * Execute sends it through the shared RestService instance, and DecodeResponse turns a successful
 * body into Result. The outcome is reported by events: OnComplete after decoding, and OnError on a
 * failed response or a thrown exception. The server's resultDescription is kept for
 * ErrorDescription.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public abstract class HTTPBase<T>
    {
        private RestService pRestService;
        private string pErrorDescription;
        public T Result;
        public abstract IHTTPRequest Prepare();
        public abstract T DecodeResponse(string Response);
        public event EventHandler OnError;
        public event EventHandler OnComplete;
        /// <summary>
        /// Passed as it is to ExecuteRequest with every request; it stays null unless a caller sets
        /// it.
        /// </summary>
        public string OverrideTokenToUse { get; set; }

        public void SetError(string errorDescription)
        {
            pErrorDescription = errorDescription;
        }

        public string ErrorDescription
        {
            get
            {
                return pErrorDescription;
            }
        }

        /// <summary>
        /// Because the constructor is internal, only classes in this assembly can derive from this
        /// class. The RestService instance is fetched once per object.
        /// </summary>
        internal HTTPBase()
        {
            this.pRestService = RestService.GetInstance();
        }

        public async Task Execute()
        {
            IHTTPRequest req = Prepare();
            bool showLoader = req.ShowLoader;
            RestServiceResponse res = null;
            // Becomes true once decoding has succeeded, so the catch can tell a failure that
            // happened before the result existed from one that happened after it.
            bool completed = false;
            try
            {
                res = await this.pRestService.ExecuteRequest(req, OverrideTokenToUse);
                // DecodeResponse runs only on success; an exception thrown inside it ends up in
                // the catch and raises OnError, one thrown by an OnComplete handler does not.
                if (res.Success)
                {
                    Result = this.DecodeResponse(res.ContentString);
                    completed = true;
                    if (this.OnComplete != null)
                    {
                        OnComplete(this, EventArgs.Empty);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(res.ContentString))
                    {
                        // An error body is parsed as JSON. A body that is not JSON throws here and
                        // reaches the catch, which raises OnError with ErrorDescription left
                        // unset. A missing resultDescription sets it to null.
                        JObject resp = JObject.Parse(res.ContentString);
                        this.SetError((string)resp["resultDescription"]);
                    }
                    if (this.OnError != null)
                    {
                        OnError(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception)
            {
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => { });
                if (this.OnError != null && !completed)
                {
                    OnError(this, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Describes a request for RestService. The constructor defaults to GET with an empty parameter
    /// dictionary, so subclasses add parameters without a null check.
    /// </summary>
    public class URLRequest : IHTTPRequest
    {
        public bool ShowLoader { get; set; }
        public string URL { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        public RestServiceRequestMethod Method { get; set; }

        public URLRequest()
        {
            this.Parameters = new Dictionary<string, string>();
            this.Method = RestServiceRequestMethod.Get;
        }
    }
}
