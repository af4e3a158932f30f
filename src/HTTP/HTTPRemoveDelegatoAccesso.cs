/*
 * Removes a delegate's access. Prepare posts each identifying field of Delegato as form data with
 * the loader shown. DecodeResponse stores the server's Successful flag and MessageToShow.
 */
using Newtonsoft.Json.Linq;
using com.albedex.velmevex.Entities;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPRemoveDelegatoAccesso : HTTPBase<bool>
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
                // The return value only says that a body was parsed. Whether the removal worked is
                // in Successful, so callers must check that property.
                return true;
            }
            return false;
        }

        public override IHTTPRequest Prepare()
        {
            // Delegato must be set before Prepare. DataNascita is formatted dd/MM/yyyy in the
            // current culture, so the / becomes that culture's date separator.
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader=true,
                Method = RestServiceRequestMethod.Post,
                URL = EndPointManager.URLGetInstance().RemoveDelegatoAccesso,
                Parameters =
                {
                    { "Nome", Delegato.Nome },
                    { "Cognome", Delegato.Cognome },
                    { "CodiceFiscale", Delegato.CodiceFiscale },
                    { "DataNascita", Delegato.DataNascitaApp.ToString("dd/MM/yyyy") },
                    { "Sesso", Delegato.Sesso },
                    { "ProvinciaNascita", Delegato.ProvinciaNascita },
                    { "CittaNascita", Delegato.CittaNascita },
                    { "Id", Delegato.Id }
                }
            };

            return URLRequest;
        }
    }

    
}
