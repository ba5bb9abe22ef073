/*
 * Turns an enum-keyed text lookup into a localized string. An embedded XML resource is parsed once
 * into a static map from key name to per-language values, and Get picks the entry matching the
 * current thread culture's two-letter language. InitializeISOCode sets that culture from the
 * session's stored code, falling back to Turkish, so it should run before lookups.
 */
using QuavoRo.Services;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Xamarin.Forms;

namespace QuavoRo.UI
{
    public class LangKeyDTO
    {
        public string Language { get; set; }
        public string Value { get; set; }
    }

    public class Lang
    {
        /// <summary>
        /// Filled on the first read of SessionService, so the container is only asked when a caller
        /// needs the session.
        /// </summary>
        ISessionService _sessionService;
        public ISessionService SessionService
        {
            get
            {
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }

                return _sessionService;
            }
        }

        public void InitializeISOCode()
        {
            // This is an exact, case-sensitive match against the list, so a stored "en" keeps
            // English while "EN", "de" or an empty code falls to the else branch.
            if (!string.IsNullOrWhiteSpace(SessionService.LanguageISOCode) && languageISOCodeList.Contains(SessionService.LanguageISOCode))
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(SessionService.LanguageISOCode);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(SessionService.LanguageISOCode);
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("tr");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("tr");
                // Writing the fallback back keeps the session and the thread culture in agreement
                // for later reads.
                SessionService.LanguageISOCode = "tr";
            }
        }

        private List<string> languageISOCodeList = new List<string>() { "tr", "en" };

        /// <summary>
        /// Shared by all Lang instances and loaded on the first LanguageDict read; later reads
        /// return the cached map without reopening the resource.
        /// </summary>
        private static Dictionary<string, List<LangKeyDTO>> _languageDict;
        public static Dictionary<string, List<LangKeyDTO>> LanguageDict
        {
            get
            {
                if (_languageDict == null)
                {
                    _languageDict = new Dictionary<string, List<LangKeyDTO>>();
                    var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("QuavoRo.Assets.Localization.Default.xml");
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(reader.ReadToEnd());


                    // Each key element needs a name attribute and each of its children a lang
                    // attribute; a repeated name makes Dictionary.Add throw.
                    foreach (XmlNode keys in doc.SelectNodes("/resources/key"))
                    {

                        var keyName = keys.Attributes["name"].Value;
                        var langKeyDictList = new List<LangKeyDTO>();
                        foreach (XmlNode value in keys.ChildNodes)
                        {
                            var langKeyDict = new LangKeyDTO()
                            {
                                Language = value.Attributes["lang"].Value,
                                Value = value.InnerText
                            };

                            langKeyDictList.Add(langKeyDict);
                        }

                        _languageDict.Add(keyName, langKeyDictList);
                    }


                }

                return _languageDict;

            }
        }

        public static string Get(LangKey textKey)
        {
            if (LanguageDict.ContainsKey(textKey.ToString()))
            {
                // Matching uses CurrentCulture, not CurrentUICulture, so a culture of "tr-TR"
                // selects the child whose lang is "tr".
                var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                // SingleOrDefault throws when the language has more than one entry; with none, the
                // marker below is returned.
                var text = LanguageDict[textKey.ToString()].SingleOrDefault(x => x.Language == culture.TwoLetterISOLanguageName)?.Value;
                return text ?? "MISSING_LANG";
            }
            else
            {
                return "MISSING_LANG";
            }
        }
    }
}
