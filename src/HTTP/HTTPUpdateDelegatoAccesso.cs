/*
 * Saves a delegate and its linked users. Prepare posts Delegato's identity fields plus one indexed
 * pair of fields for each associated user. DecodeResponse stores the server's Successful flag and
 * MessageToShow, and returns true whenever a body was parsed.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPUpdateDelegatoAccesso : HTTPBase<bool>
    {
        public DelegatoAccesso Delegato { get; set; }

        public string MessageToShow { get; set; }
        public bool Successful { get; set; }

        public override bool DecodeResponse(string Response)
        {
            if(!string.IsNullOrEmpty(Response))
            {
                JObject JRoot = JObject.Parse(Response);

                Successful = (bool)JRoot["Successful"];

                MessageToShow = JRoot["MessageToShow"].ToString();
                return true;
            }
            // Callers must read Successful for the outcome; false here only means that the body
            // was empty.
            return false;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = true,
                Method = RestServiceRequestMethod.Post,
                URL = EndPointManager.URLGetInstance().UpdateDelegatoAccesso
            };

                URLRequest.Parameters.Add("Nome", Delegato.Nome);
                // Curly apostrophes in the surname are turned into plain ones before sending. The
                // other fields go out unchanged.
                URLRequest.Parameters.Add("Cognome", Delegato.Cognome.Replace("’", "'"));
                URLRequest.Parameters.Add("CodiceFiscale", Delegato.CodiceFiscale);
                // No culture is given, so the / in dd/MM/yyyy becomes the current culture's date
                // separator.
                URLRequest.Parameters.Add("DataNascita", Delegato.DataNascitaApp.ToString("dd/MM/yyyy"));
                URLRequest.Parameters.Add("Sesso", Delegato.Sesso);
                URLRequest.Parameters.Add("ProvinciaNascita", Delegato.ProvinciaNascita);
                URLRequest.Parameters.Add("CittaNascita", Delegato.CittaNascita);
                URLRequest.Parameters.Add("Id", Delegato.Id);

                // Each user adds two fields named by position. For example, two users give
                // UtentidaAssociareDelegato[0].IdUtente, [0].UtenteFlaggato, [1].IdUtente and
                // [1].UtenteFlaggato, with indexes starting at 0 and following the list order.
                for (int i = 0; i < Delegato.UtentidaAssociareDelegato.Count; i++)
                {
                    URLRequest.Parameters.Add($"UtentidaAssociareDelegato[{i}].IdUtente", Delegato.UtentidaAssociareDelegato[i].IdUtente.ToString());
                    URLRequest.Parameters.Add($"UtentidaAssociareDelegato[{i}].UtenteFlaggato", Delegato.UtentidaAssociareDelegato[i].UtenteFlaggato);
                }

            

            return URLRequest;
        }
    }
}
