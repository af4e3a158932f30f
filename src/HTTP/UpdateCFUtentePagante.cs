/*
 * Sends a paying user's details from CFUtentePagante. Prepare posts its fields as form data with
 * the loader shown. DecodeResponse copies Message, MessageToShow, Detail and Successful from the
 * reply, and returns true whenever a non-empty body was parsed.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    class UpdateCFUtentePagante : HTTPBase<bool>
    {
        public UtentePaganteDetail CFUtentePagante { get; set; }
        public string Message { get; set; }

        public string MessageToShow { get; set; }

        public string Detail { get; set; }

        public bool Successful { get; set; }

        public override bool DecodeResponse(string Response)
        {
            if(!string.IsNullOrEmpty(Response))
            {
                JObject JRoot = JObject.Parse(Response);

                // ToString on a missing key throws, so all three text fields must be in the reply.
                // A JSON null value gives an empty string rather than null.
                this.Message = JRoot["Message"].ToString();
                this.MessageToShow = JRoot["MessageToShow"].ToString();
                this.Detail = JRoot["Detail"].ToString();
                this.Successful = (bool)JRoot["Successful"];
                // True here only means that the body was parsed; the outcome itself is in
                // Successful.
                return true;
            }
            return false;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = true,
                Method = RestServiceRequestMethod.Post,
                URL = EndPointManager.URLGetInstance().UpdateCFUtentePagante,
            };

            // CFUtentePagante must be set before Prepare. Codice is turned into text, and each key
            // is added once, because Parameters is passed on as a Dictionary whose Add throws on a
            // duplicate key.
            URLRequest.Parameters.Add("Codice", this.CFUtentePagante.Codice.ToString());
            URLRequest.Parameters.Add("Nome", this.CFUtentePagante.Nome);
            URLRequest.Parameters.Add("Cognome", this.CFUtentePagante.Cognome);
            URLRequest.Parameters.Add("CodiceFiscale", this.CFUtentePagante.CodiceFiscale);
            // No culture is given, so the / in dd/MM/yyyy becomes the current culture's date
            // separator.
            var DataNascita = this.CFUtentePagante.DataNascitaDT.ToString("dd/MM/yyyy");
            URLRequest.Parameters.Add("DataNascita", DataNascita);
            URLRequest.Parameters.Add("Sesso", this.CFUtentePagante.Sesso);
            URLRequest.Parameters.Add("ProvinciaNascita", this.CFUtentePagante.ProvinciaNascita);
            URLRequest.Parameters.Add("CittaNascita", this.CFUtentePagante.CittaNascita);
            URLRequest.Parameters.Add("Tipo", this.CFUtentePagante.tipo);

            return URLRequest;
        }
    }
}
