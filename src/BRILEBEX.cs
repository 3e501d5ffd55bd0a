/*
 * Reads and writes the text of elements under the root "configuration" element of the XML file
 * Config\ralreTixSend.config in the startup folder, and posts form data to an HTTP address,
 * returning the reply body. GetXml and SaveXml each reload the file from disk, so the class keeps
 * no state between calls.
 */
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace fenvobex
{
    /// <summary>
    /// 调用接口类
    /// </summary>
    public class BRILEBEX
    {
        private string configFilePath = Application.StartupPath.Trim() + "\\Config\\ralreTixSend.config";

        private XmlDocument LoadXml()
        {
            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.Load(configFilePath);
            return XmlDoc;
        }

        /// <summary>
        /// 获取配置文件中的节点内容
        /// </summary>
        public string GetXml(string NodeName)
        {
            try
            {
                // NodeName is a path below the root, such as "SMS/SMS_User"; a missing file,
                // malformed XML or absent node all yield an empty string.
                return LoadXml().SelectSingleNode("configuration/" + NodeName).InnerText;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 保存配置文件中的节点内容
        /// </summary>
        public void SaveXml(string NodeName, string Value)
        {
            XmlDocument XmlDoc = LoadXml();
            // Unlike GetXml, errors propagate: an absent node makes SelectSingleNode return null
            // and this line throw, and a missing file throws in LoadXml.
            XmlDoc.SelectSingleNode("configuration/" + NodeName).InnerText = Value;
            XmlDoc.Save(configFilePath);
        }

        /// <summary>
        /// 向短信接口提交数据，返回接口的回复
        /// </summary>
        public string PostRequestData(string Url, string Data)
        {
            using (WebClient client = new WebClient())
            {
                // Data is sent as given, so callers must URL-encode each value themselves.
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(Url, "POST", Data);
            }
        }
    }
}
