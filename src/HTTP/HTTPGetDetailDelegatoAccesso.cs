/*
 * Reads the detail of one access delegate by id. Prepare appends IdDelegatoAccesso onto the
 * endpoint URL and sends a GET. DecodeResponse deserializes the body into
 * GetDetailDelegatoAccessoResponse, which carries the personal fields and two user lists.
 * UtenteAssociatoDelegatoRequest pairs a user id with a flag string and is the element type
 * DelegatoAccesso uses.
 */
using System.Collections.Generic;
using com.albedex.velmevex.Core;
using System.Security.AccessControl;
using com.albedex.velmevex.Entities;
using static System.Runtime.InteropServices.JavaScript.JSType;
using Newtonsoft.Json.Linq;
using Microsoft.Maui.ApplicationModel.Communication;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetDetailDelegatoAccesso : HTTPBase<bool>
    {
        public int IdDelegatoAccesso { get; set; }
        public GetDetailDelegatoAccessoResponse DelegatoAccesso { get; set; }
        public override bool DecodeResponse(string Response)
        {
            // The camel-case resolver names properties in camelCase; Newtonsoft still matches JSON
            // keys to properties without regard to case, so both Nome and nome fill Nome.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            // Returns true in every case; an empty body deserializes to null, so DelegatoAccesso
            // becomes null rather than the method returning false.
            DelegatoAccesso = JsonConvert.DeserializeObject<GetDetailDelegatoAccessoResponse>(Response,settings);
            return true;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                Method = RestServiceRequestMethod.Get,
                URL = EndPointManager.URLGetInstance().GetDetailDelegatoAccesso + IdDelegatoAccesso.ToString(),
            };
            return URLRequest;
        }

    }

    public class GetDetailDelegatoAccessoResponse
    {
        public string Id { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string CodiceFiscale { get; set; }
        public string DataNascita { get; set; }
        public string Sesso { get; set; }
        public string ProvinciaNascita { get; set; }
        public string CittaNascita { get; set; }
        public string R_Pagante { get; set; }

        public List<UtenteAssociatoDelegato> UtentiAssociatiADelegato { get; set; }

        public List<UtentedaAssociareDelegato> UtentidaAssociareDelegato { get; set; }



    }

    /// <summary>
    /// Element of DelegatoAccesso.UtentidaAssociareDelegato: a user id and its flag text.
    /// </summary>
    public class UtenteAssociatoDelegatoRequest
    {
        public int IdUtente { get; set; }
        public string UtenteFlaggato { get; set; }
    }

    public class UtenteAssociatoDelegato
    {
        public int IdUtente { get; set; }
    }

    /// <summary>
    /// Has no members, so each deserialized entry carries nothing from its JSON object; only the
    /// count of entries survives.
    /// </summary>
    public class UtentedaAssociareDelegato
    {

    }

}
