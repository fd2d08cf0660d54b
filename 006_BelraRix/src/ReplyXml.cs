using System;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace BelraRix
{
    /// <summary>
    /// Reading requests and writing answers the way the plug-in classes do: nodes under /root,
    /// numbers read with TryParse, answers as root, vid, pid, sn (left out when empty or
    /// "000000000000"), command_id and then the command's own nodes.
    /// </summary>
    internal static class ReplyXml
    {
        public static XmlDocument Load(string strXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(strXml);
            return doc;
        }

        /// <summary>The command id, vid, pid and device serial every command carries.</summary>
        public static void ReadHeader(XmlDocument doc, ref int iCmdId, ref int iVid, ref int iPid, out string strDeviceSN)
        {
            ReadInt(doc, "command_id", ref iCmdId);
            ReadInt(doc, "vid", ref iVid);
            ReadInt(doc, "pid", ref iPid);
            strDeviceSN = ReadText(doc, "device_sn");
        }

        public static void ReadInt(XmlDocument doc, string strName, ref int iValue)
        {
            XmlNode node = doc.SelectSingleNode("/root/" + strName);
            if (node != null)
                Int32.TryParse(node.InnerText, out iValue);
        }

        public static string ReadText(XmlDocument doc, string strName)
        {
            XmlNode node = doc.SelectSingleNode("/root/" + strName);
            return node != null ? node.InnerText : "";
        }

        /// <summary>nameValues: the command's own nodes, name then value.</summary>
        public static string Generate(int iVid, int iPid, string strDeviceSN, int iCmdId, params object[] nameValues)
        {
            XmlDocument doc = new XmlDocument();
            doc.InsertBefore(doc.CreateXmlDeclaration("1.0", "UTF-8", "no"), doc.DocumentElement);
            XmlElement root = doc.CreateElement(string.Empty, "root", string.Empty);
            doc.AppendChild(root);
            Append(doc, root, "vid", iVid);
            Append(doc, root, "pid", iPid);
            if (!strDeviceSN.Equals("") && !strDeviceSN.Equals("000000000000"))
                Append(doc, root, "sn", strDeviceSN);
            Append(doc, root, "command_id", iCmdId);
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                Append(doc, root, (string)nameValues[i], nameValues[i + 1]);
            return doc.OuterXml;
        }

        private static void Append(XmlDocument doc, XmlElement root, string strName, object value)
        {
            XmlElement elem = doc.CreateElement(string.Empty, strName, string.Empty);
            elem.AppendChild(doc.CreateTextNode(Convert.ToString(value)));
            root.AppendChild(elem);
        }

        public static void Send(Socket socket, string strXml, string strTag)
        {
            ACLog.getInstance().WriteLog(strTag + " " + strXml);
            byte[] bytData = Encoding.UTF8.GetBytes(strXml);
            if (socket != null && socket.Connected)
                socket.Send(bytData, bytData.Length, SocketFlags.None);
            else
                ACLog.getInstance().WriteLog(strTag + " Socket Connected = FALSE");
        }
    }
}
