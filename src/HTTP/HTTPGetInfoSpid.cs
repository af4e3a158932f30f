/*
 * Loads the per-city login and enrolment configuration. Prepare fills the city code into the
 * endpoint template. DecodeResponse writes several global switches into APPWorkSpace, then fills
 * VideoVelmeVex, IscrizioneInfo, cie and SpidInfo on this object. The SPID section takes
 * precedence: when SpidInfo is present it is decoded and the method returns, and only otherwise is
 * MyIdInfo decoded into the same SpidInfo type with isMyId set. Most keys are read without
 * presence checks, so the response must carry them.
 */
using System;
using System.Collections.Generic;
using com.albedex.velmevex.Core;
using com.albedex.velmevex.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Microsoft.Maui.ApplicationModel.Communication;

namespace com.albedex.velmevex.HTTP
{
    public class HTTPGetInfoSpid : HTTPBase<bool>
    {
        public string CityCode { get; set; }
        public SpidInfo SpidInfo { get; set; }

        public CieInfo cie { get; set; }

        public IscrizioneInfo IscrizioneInfo { get; set; }

        public List<VideoTutorial> VideoVelmeVex { get; set; }

        public override IHTTPRequest Prepare()
        {
            URLRequest URLRequest = new URLRequest()
            {
                ShowLoader = false,
                URL = EndPointManager.URLGetInstance().GetInfoSpid.Replace("{id}", CityCode),
            };
            return URLRequest;

        }

        public override bool DecodeResponse(string Response)
        {
            if (!string.IsNullOrEmpty(Response))
            {
                JObject outParForm = JObject.Parse(Response);

                // These globals are written before anything else is decoded, so an exception
                // further down still leaves them updated; each bool cast throws if its key is
                // absent.
                APPWorkSpace.AbilitaAggiuntaDelegati = (bool)outParForm["AbilitaAggiuntaDelegati"];

                APPWorkSpace.CredenzialiAbilitate = (bool)outParForm["CredenzialiAbilitate"];

                // Only iOS and Android pick a link; on any other platform the previous
                // LinkAgidDichiarazioneAccessibilita is kept.
                if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS)
                {
                    APPWorkSpace.LinkAgidDichiarazioneAccessibilita = (string)outParForm["LinkAgidDichiarazioneAccessibilitaIos"];

                }
                else if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
                {
                    APPWorkSpace.LinkAgidDichiarazioneAccessibilita = (string)outParForm["LinkAgidDichiarazioneAccessibilitaAndroid"];
                }


                // An absent or JSON-null UrlPlayerVideo keeps the earlier global value instead of
                // clearing it.
                if (outParForm["UrlPlayerVideo"] != null && outParForm["UrlPlayerVideo"].Type != JTokenType.Null)
                {
                    APPWorkSpace.UrlPlayerVideo = (string)outParForm["UrlPlayerVideo"];
                }
                APPWorkSpace.DisabilitaDelegati = (bool)outParForm["DisabilitaDelegati"];

                var settings = new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                };
                // The Video object and its VideoVelmeVex child are required; a missing one
                // throws on the indexer or on ToString.
                VideoVelmeVex = JsonConvert.DeserializeObject<List<VideoTutorial>>(outParForm["Video"]["VideoVelmeVex"].ToString(), settings);

                // ToString of a JSON null gives an empty string, which selects the else branch. An
                // absent key throws here instead, and an empty object "{}" takes the first branch
                // and then throws on the bool casts.
                string iscrizioneInfo = outParForm["IscrizioneInfo"].ToString();
                IscrizioneInfo = new IscrizioneInfo();

                if (!string.IsNullOrEmpty(iscrizioneInfo))
                {
                    JObject jobIscrizioneInfo = (JObject)outParForm["IscrizioneInfo"];
                    IscrizioneInfo.IscrizioneAbilitata = (bool)jobIscrizioneInfo["IscrizioneAbilitata"];
                    IscrizioneInfo.IscrizioneLink = (string)jobIscrizioneInfo["IscrizioneLink"];
                    IscrizioneInfo.IscrizioneRedirectIdentitaDigitali = (string)jobIscrizioneInfo["IscrizioneRedirectIdentitaDigitali"];
                    IscrizioneInfo.IscrizioneCredenzialiAbilitata = (bool)jobIscrizioneInfo["IscrizioneCredenzialiAbilitata"];
                    IscrizioneInfo.IscrizioneSpidAbilitata = (bool)jobIscrizioneInfo["IscrizioneSpidAbilitata"];
                    IscrizioneInfo.IscrizioneMyIdAbilitata = (bool)jobIscrizioneInfo["IscrizioneMyIdAbilitata"];
                    IscrizioneInfo.IscrizioneCieAbilitata = (bool)jobIscrizioneInfo["IscrizioneCieAbilitata"];
                }
                else
                {
                    // Only the master switch is set; every other flag keeps its default.
                    IscrizioneInfo.IscrizioneAbilitata = false;
                }

                // Same rule as IscrizioneInfo: a JSON null means disabled, and Url is left unset.
                string cieinfo = outParForm["CieInfo"].ToString();

                cie = new CieInfo();

                if (!string.IsNullOrEmpty(cieinfo))
                {
                    cie.IsActive = (bool)outParForm["CieInfo"]["CieAbilitato"];
                    cie.Url = (string)outParForm["CieInfo"]["urlCie"];
                }
                else
                {
                    cie.IsActive = false;
                }

                SpidInfo spidInfo = new SpidInfo();
                // When SpidInfo is present this block decodes it fully and returns, so MyIdInfo is
                // never read in that case.
                if (!string.IsNullOrEmpty(outParForm["SpidInfo"].ToString()))
                {
                    spidInfo.isActive = (bool)outParForm["SpidInfo"]["SpidAbilitato"];
                    // APPWorkSpace.ActiveSpid mirrors spidInfo.isActive; the MyID branch never
                    // touches it.
                    if (spidInfo.isActive)
                    {
                        APPWorkSpace.ActiveSpid = true;

                    }
                    else
                    {
                        APPWorkSpace.ActiveSpid = false;
                    }
                    spidInfo.imgButtonSpid = (string)outParForm["SpidInfo"]["imgTastoSpid"];
                    spidInfo.textButtonSpid = (string)outParForm["SpidInfo"]["testoTastoSpid"];
                    // Each list element is cast to JObject, so an entry that is not an object
                    // throws InvalidCastException.
                    foreach (JObject j in outParForm["SpidInfo"]["IdPElenco"])
                    {
                        IdP idP = new IdP();
                        idP.Name = (string)j["Nome"];
                        idP.Url = (string)j["Url"];

                        // Only the file name after the last slash is kept; a provider without Img
                        // gets an empty name, so its label is shown instead.
                        String[] strImages = ((string)j["Img"] ?? "").Split('/');
                        // For example, an Img of "img/logo-a.svg" gives Img "logo_a.svg". For the
                        // two prefixes tested here, .svg is first changed to .png, then hyphens
                        // become underscores, while ImgUrl keeps the full original text.
                        if (strImages[strImages.Length - 1].StartsWith("spid-idp-lepidaid") || strImages[strImages.Length - 1].StartsWith("spid-id-intesaid"))
                        {
                            strImages[strImages.Length - 1] = strImages[strImages.Length - 1].Replace(".svg", ".png");
                        }
                        idP.Img = strImages[strImages.Length - 1].Replace("-", "_");
                        idP.ImgUrl = (string)j["Img"];
                        spidInfo.IdPElenco.Add(idP);
                    }
                    spidInfo.UrlMoreInfo = (string)outParForm["SpidInfo"]["urlMaggioriInfo"];
                    spidInfo.UrlNoSpid = (string)outParForm["SpidInfo"]["urlNonHaiSpid"];
                    spidInfo.UrlHelp = (string)outParForm["SpidInfo"]["urlAiuto"];

                    SpidInfo = spidInfo;
                    return true;
                }
                // Reached only when SpidInfo is JSON null; an absent MyIdInfo key throws here.
                if (!string.IsNullOrEmpty(outParForm["MyIdInfo"].ToString()))
                {

                    spidInfo.isActive = (bool)outParForm["MyIdInfo"]["MyIdAbilitato"];
                    if (spidInfo.isActive)
                    {
                        APPWorkSpace.ActiveMyID = true;

                    }
                    else
                    {
                        APPWorkSpace.ActiveMyID = false;
                    }
                    // isMyId marks the shared SpidInfo object as filled from MyIdInfo; the image
                    // still comes from imgTastoSpid, but the text comes from testoTastoMyId.
                    spidInfo.isMyId = true;
                    spidInfo.imgButtonSpid = (string)outParForm["MyIdInfo"]["imgTastoSpid"];
                    spidInfo.textButtonSpid = (string)outParForm["MyIdInfo"]["testoTastoMyId"];
                    foreach (JObject j in outParForm["MyIdInfo"]["IdPElenco"])
                    {

                        IdP idP = new IdP();
                        idP.Name = (string)j["Nome"];
                        idP.Url = (string)j["Url"];
                        string url = (string)j["Img"];

                        // Unlike the SPID branch, a null or empty Img leaves both Img and ImgUrl
                        // null rather than setting an empty name.
                        if (!string.IsNullOrEmpty(url))
                        {
                            String[] strImages = url.Split('/');
                            if (strImages[strImages.Length - 1].StartsWith("spid-idp-lepidaid") || strImages[strImages.Length - 1].StartsWith("spid-id-intesaid"))
                            {
                                strImages[strImages.Length - 1] = strImages[strImages.Length - 1].Replace(".svg", ".png");
                            }
                            idP.Img = strImages[strImages.Length - 1].Replace("-", "_");
                            idP.ImgUrl = (string)j["Img"];
                        }
                        spidInfo.IdPElenco.Add(idP);
                    }
                    SpidInfo = spidInfo;
                    return true;
                }
                // When both sections are JSON null the method still returns true, and SpidInfo
                // keeps whatever it held before.
                return true;


            }
            return false;
        }
    }
}
