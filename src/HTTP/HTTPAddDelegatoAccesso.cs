/*
 * Registers an access delegate by POSTing the Delegato's personal data and the users to associate
 * as form parameters, with the loader shown. The Successful flag and MessageToShow text are copied
 * from the JSON reply. Result is true whenever a body was present, so callers read Successful for
 * the outcome.
 */
using System;
using com.albedex.velmevex.Core;
using Newtonsoft.Json.Linq;


namespace com.albedex.velmevex.HTTP
{
    public class HTTPAddDelegatoAccesso : HTTPBase<bool>
    {
        public DelegatoAccesso Delegato { get; set; }
        public string MessageToShow { get; set; }
        public bool Successful { get; set; }     

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JObject resp = JObject.Parse(Response);
                this.Successful = (bool)resp["Successful"];
                this.MessageToShow = resp["MessageToShow"].ToString();
                return true;
            }
            else
                return false;
        }

        public override IHTTPRequest Prepare()
        {
            URLRequest req = new URLRequest();
            req.ShowLoader = true;
            req.Method = RestServiceRequestMethod.Post;
            req.URL = EndPointManager.URLGetInstance().AddDelegatoAccesso;
            req.Parameters.Add("Nome", this.Delegato.Nome);
            // Typographic apostrophes in the surname become plain ones; every other field is sent
            // unchanged.
            req.Parameters.Add("Cognome", this.Delegato.Cognome.Replace("’", "'"));
            req.Parameters.Add("CodiceFiscale", this.Delegato.CodiceFiscale);
            // Uses a day/month/year pattern, so 5 March 1990 gives 05/03/1990 where the current
            // culture's date separator is a slash.
            req.Parameters.Add("DataNascita", this.Delegato.DataNascitaApp.ToString("dd/MM/yyyy"));
            req.Parameters.Add("Sesso", this.Delegato.Sesso);
            req.Parameters.Add("ProvinciaNascita", this.Delegato.ProvinciaNascita);
            req.Parameters.Add("CittaNascita", this.Delegato.CittaNascita);
            for (int i = 0; i < this.Delegato.UtentidaAssociareDelegato.Count; i++) 
            {
                // Keys are indexed from 0, and each associated user adds an IdUtente and
                // UtenteFlaggato pair, so three users add six parameters, [0] to [2].
                req.Parameters.Add($"UtentidaAssociareDelegato[{i}].IdUtente", this.Delegato.UtentidaAssociareDelegato[i].IdUtente.ToString());
                req.Parameters.Add($"UtentidaAssociareDelegato[{i}].UtenteFlaggato", this.Delegato.UtentidaAssociareDelegato[i].UtenteFlaggato);
            }            
            return req;
        }


    }
}
