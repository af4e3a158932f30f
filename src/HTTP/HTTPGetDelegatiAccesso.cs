/*
 * Loads the list of access delegates and models each one. Prepare shows the loader and hands
 * TokenToUse to the base's OverrideTokenToUse. DecodeResponse deserializes the JSON array into
 * DelegatoAccesso objects, which add a display name and a birth date resolved from either a typed
 * or a text field.
 */
using System;
using System.Collections.Generic;
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetDelegatiAccesso : HTTPBase<bool>
    {
        public List<DelegatoAccesso> Delegates { get; set; }
        public string TokenToUse { get; set; }
        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JArray outParForm = JArray.Parse(Response);
                // Properties are matched by name, so JSON keys must line up with DelegatoAccesso's
                // property names; Newtonsoft also accepts a match that differs only in case.
                Delegates = JsonConvert.DeserializeObject<List<DelegatoAccesso>>(Response);
                return true;
            }
            return false;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = true,
                URL = EndPointManager.URLGetInstance().GetDelegatiAccesso,
            };
            // TokenToUse is read here, when the request is prepared, so it has to be set before
            // Prepare runs.
            OverrideTokenToUse = TokenToUse;
            return URLRequest;

        }
    }
    public class DelegatoAccesso
    {
        public string Id { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string CodiceFiscale { get; set; }
        public string DataNascita { get; set; }
        public string Sesso { get; set; }
        public string ProvinciaNascita { get; set; }

        public string CittaNascita { get; set; }
        public string r_Pagante { get; set; }

        public DateTime? DataNascitaDT { get; set; }

        public List<UtenteAssociatoDelegatoRequest> UtentidaAssociareDelegato { get; set; }

        /// <summary>
        /// Interpolation turns a null part into an empty string, so a missing Cognome leaves a
        /// trailing space.
        /// </summary>
        public string Fullname
        {
            get
            {
                return $"{Nome} {Cognome}";
            }
        }

        /// <summary>
        /// Prefers the typed DataNascitaDT and converts it through DateUtilities; only when it has
        /// no value is the DataNascita text parsed instead.
        /// </summary>
        public DateTime DataNascitaApp
        {
            get
            {
                if (DataNascitaDT.HasValue)
                {
                    return DateUtilities.ConvertToGregorianCalendar(DataNascitaDT.Value);
                }
                else
                {
                    return DateUtilities.ParseGregorianCalendar(DataNascita);
                }
            }
        }
    }
}
