/*
 * Loads the service balance summary. Prepare targets the balances endpoint with no parameters, and
 * DecodeResponse deserializes the whole body into Service. Service holds a list of
 * IscrizioneServizi entries, a payer balance string and a data URL. Each entry keeps its amounts
 * and codes as text, with Saldo as a number, and derives visibility flags from its start and end
 * fields.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Serialization;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetElencoSaldiServizi : HTTPBase<bool>
    {
        public Service Service { get; set; }

        public override bool DecodeResponse(string Response)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            // An empty body deserializes to null, so Service becomes null while the method still
            // returns true.
            Service = JsonConvert.DeserializeObject<Service>(Response, settings);

            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetElencoSaldiServizi,
            };

            return URLRequest;

        }
    }

    public class Service
    {
        /// <summary>
        /// The lower-case property name binds to the JSON key through Newtonsoft's case-insensitive
        /// name matching.
        /// </summary>
        public List<IscrizioneServizi> iscrizioniServizi { get; set; }

        public string SaldoPaganteRefezione { get; set; }

        public string UrlDatiServizi { get; set; }
    }

    public class IscrizioneServizi
    {
        public string ColoreHeader { get; set; }

        public string CodiceServizio { get; set; }
        public string DescrizioneServizio { get; set; }
        /// <summary>
        /// Saldo is numeric while the other amounts in this type stay strings, so only Saldo can be
        /// used in arithmetic without parsing.
        /// </summary>
        public double Saldo { get; set; }
        public string IscrizioneServizio { get; set; }
        public string R_UTENTE { get; set; }
        public string inizio_serv { get; set; }

        public bool QuotaFissaVisible { get; set; }

        /// <summary>
        /// True when inizio_serv holds any text; null and empty both give false, and FineSerVisible
        /// applies the same rule to fine_serv.
        /// </summary>
        public bool InizioSerVisible
        {
            get
            {
                return !string.IsNullOrEmpty(inizio_serv);
            }
        }

        public string fine_serv { get; set; }

        public bool FineSerVisible
        {
            get
            {
                return !string.IsNullOrEmpty(fine_serv);
            }
        }

        public string Addebito { get; set; }

        public string LU { get; set; }
        public string MA { get; set; }
        public string ME { get; set; }
        public string GI { get; set; }
        public string VE { get; set; }
        public string SA { get; set; }
        public string DO { get; set; }
        public string saldoPagante { get; set; }

        public string CodicePianoPagamenti { get; set; }

        public string CodiceFascia { get; set; }

        public string ImportoServizio { get; set; }

        public string QuotafissaServizio { get; set; }

        public string Importo { get; set; }

        public string Sconto { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft puts a JSON object or array here as a JObject or JArray
        /// and a scalar as its plain value, leaving the shape for the reader to inspect.
        /// </summary>
        public object DettaglioPianoPagamenti { get; set; }
    }
}
