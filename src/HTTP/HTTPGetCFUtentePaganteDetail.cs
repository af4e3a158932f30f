/*
 * Fetches one person's details by type and tax code, sent in the query string from Tipo and CF.
 * The returned object is mapped field by field into a new UtentePaganteDetail. The birth date is
 * read twice, once as text and once as DateTime.
 */
using Newtonsoft.Json.Linq;
using System;
using com.albedex.velmevex.Core;

namespace com.albedex.velmevex.HTTP
{
    internal class HTTPGetCFUtentePaganteDetail : HTTPBase<bool>
    {
        public UtentePaganteDetail UtentePaganteDetailResponse;
        public string Tipo;
        public string CF;

        public HTTPGetCFUtentePaganteDetail() : base()
        {
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.ShowLoader = false;
            // Tipo and CF are concatenated without encoding, and a null value yields an empty
            // parameter.
            req.URL = EndPointManager.URLGetInstance().GetCFUtentePaganteDetail + "?tipo=" + this.Tipo + "&cf=" + this.CF;
            return req;
        }

        public override bool DecodeResponse(string Response)
        {
            JObject resp = JObject.Parse(Response);
            UtentePaganteDetailResponse = new UtentePaganteDetail();
            // These explicit casts throw when Codice or DataNascitaDT is missing or not
            // convertible, and the exception ends in Execute's OnError branch.
            UtentePaganteDetailResponse.Codice = (int)resp["Codice"];
            UtentePaganteDetailResponse.Nome = resp["Nome"].ToString();
            UtentePaganteDetailResponse.Cognome = resp["Cognome"].ToString();
            UtentePaganteDetailResponse.CodiceFiscale = resp["CodiceFiscale"].ToString();
            UtentePaganteDetailResponse.DataNascita = resp["DataNascita"].ToString();
            UtentePaganteDetailResponse.DataNascitaDT = (DateTime)resp["DataNascitaDT"];
            UtentePaganteDetailResponse.Sesso = resp["Sesso"].ToString();
            UtentePaganteDetailResponse.ProvinciaNascita = resp["ProvinciaNascita"].ToString();
            UtentePaganteDetailResponse.CittaNascita = resp["CittaNascita"].ToString();
            return true;
        }
    }
}
