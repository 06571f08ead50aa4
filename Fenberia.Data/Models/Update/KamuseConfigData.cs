using System.IO;
using System.Xml;

namespace Fenberia.Data.Models.Update
{
    /// <summary>
    /// The grid downloader's account and config names, given as attributes of the game's full
    /// download "url" when its download type is KamuseXML.
    /// </summary>
    public class KamuseConfigData
    {
        public string ConfigName { get; private set; }
        public string AccountName { get; private set; }

        public void ParseKamuseConfigData(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            try
            {
                using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                {
                    while (reader.Read())
                    {
                        if (!reader.IsStartElement())
                            continue;
                        ConfigName = reader.GetAttribute("config") ?? ConfigName;
                        AccountName = reader.GetAttribute("account") ?? AccountName;
                    }
                }
            }
            catch (XmlException)
            {
            }
        }
    }
}
