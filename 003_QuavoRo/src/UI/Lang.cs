/*
 * Serves localized strings from an XML file embedded in the assembly. LanguageDict parses the file
 * on first access into a map from each key element's name to its per-language values. Get then
 * picks the value that matches the current thread culture.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

namespace QuavoRo.UI
{
	public class LangKeyDTO
	{
		public string Language { get; set; }
		public string Value { get; set; }
	}

	public class Lang
	{
		private static Dictionary<string, List<LangKeyDTO>> _languageDict;

		public static Dictionary<string, List<LangKeyDTO>> LanguageDict
		{
			get
			{
                if(_languageDict == null)
                {
                    // The field is assigned before parsing, so if loading throws, later reads
                    // return the partly filled dictionary instead of retrying.
                    _languageDict = new Dictionary<string, List<LangKeyDTO>>();

                    // The format slot is filled with "Default", so one file is loaded whatever the
                    // culture. A missing resource gives a null stream, and the StreamReader
                    // constructor throws.
                    var stream = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("QuavoRo.Droid.Assets.Localization.{0}.xml", "Default")), Encoding.UTF8);
                    var xmlDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the XML are not
                    // fetched.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(stream.ReadToEnd());

                    foreach (XmlNode node in xmlDoc.SelectNodes("/resources/key"))
                    {
                        // A key element without a name attribute, or a child without a lang
                        // attribute, makes the indexer return null and .Value throw.
                        var key = node.Attributes["name"].Value;
                        List<LangKeyDTO> langKeyDTOs = new List<LangKeyDTO>();
                        foreach(XmlNode child in node.ChildNodes)
                        {
                            var dto = new LangKeyDTO
                            {
                                Language = child.Attributes["lang"].Value,
                                Value = child.InnerText,
                            };
                            langKeyDTOs.Add(dto);
                        }
                        // A repeated key name makes Add throw.
                        _languageDict.Add(key, langKeyDTOs);
                    }
                }

				return _languageDict;
			}
		}

		/// <summary>
		/// Looks up the enum name under the thread culture's two-letter code, e.g. "de-DE" gives
		/// "de". Throws if that language has more than one entry; with none, "MISSING_LANG" is returned.
		/// </summary>
		public static string Get(LangKey textKey)
		{
			var cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
			if (LanguageDict.ContainsKey(textKey.ToString()))
			{
				var entry = LanguageDict[textKey.ToString()].SingleOrDefault(x => x.Language == cultureInfo.TwoLetterISOLanguageName);
				if (entry != null)
					return entry.Value;
			}

			return "MISSING_LANG";
		}
	}
}
