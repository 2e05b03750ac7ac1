/*
 * Keeps settings in an XML document shaped root/section/key, with each key holding its value as
 * text, and loads and saves it as Profile.xml. Load must run before any write, because writes
 * append sections to the root element that Load provides. Typed Write methods turn values into
 * strings, and Read methods parse them back, falling back to a default or to zero when a key is
 * missing or unreadable. Errors in Load, Save, WriteString and ReadString are shown in a message
 * box, cut to 1024 characters, and are not rethrown.
 */
using System;
using System.Xml;
using System.Windows;
using System.IO;
using System.Globalization;

namespace Honbaco {
    public class ProfileClass {
        private XmlDocument document;
        /// <summary>
        /// Set only by Load when given a folder. Save without a folder writes here, or to
        /// Profile.xml in the working directory while this is empty.
        /// </summary>
        private string currentFolder;
        public ProfileClass() {
            currentFolder = "";
            document = new XmlDocument();
        }

        /// <summary>
        /// A missing file starts an empty root element; other load errors are only shown, and the
        /// method returns true whether or not loading worked.
        /// </summary>
        public bool Load(string folder = "") {
            string filename = @"Profile.xml";
            if(folder != "") {
                filename = Path.Combine(folder, @"Profile.xml");
                currentFolder = folder;
            }
            try {
                document.Load(filename);
            } catch (System.IO.FileNotFoundException) {
                XmlElement rootElement = document.CreateElement(@"root");
                document.AppendChild(rootElement);
            }
            catch (Exception e1) {
                string eStr = e1.ToString();
                if (eStr.Length > 1024) {
                    eStr = eStr.Substring(0, 1024);
                }
                MessageBox.Show(eStr, "Profile1");
            }

            return true;
        }
        public bool Save(string folder = "") {
            string filename = @"Profile.xml";
            if (folder != "") {
                filename = Path.Combine(folder, @"Profile.xml");
            }else {
                filename = Path.Combine(currentFolder, @"Profile.xml");
            }
            try {
                document.Save(filename);
            } catch (System.Exception e1) {
                string eStr = e1.ToString();
                if (eStr.Length > 1024) {
                    eStr = eStr.Substring(0, 1024);
                }
                MessageBox.Show(eStr, "Profile2");
            }

            return true;
        }

        /// <summary>
        /// Section and key become element names and part of an XPath query, so both must be valid
        /// XML names. A missing section or key is created, and an existing key has its text
        /// replaced. With no root element, as before Load, the append fails and the error is shown.
        /// </summary>
        public void WriteString(string section, string key, string data) {
            try {
                XmlNode topNode = document.SelectSingleNode(@"/root/" + section);
                if(topNode == null) {
                    XmlElement sectionElement = document.CreateElement(section); //CreateElement，<小分类>创建元素节点 
                    document.DocumentElement.AppendChild(sectionElement); //AppendChild 将集合中第child个子节点添加到当前节点的最后一个子节点(子节点予以排列)
                    topNode = document.SelectSingleNode(@"/root/" + section);
                }
                XmlElement keyElement = topNode[key];
                if (keyElement == null) {
                    keyElement = document.CreateElement(key);
                    XmlNode keyNode = topNode.AppendChild(keyElement);
                    XmlText textNode = document.CreateTextNode(data);
                    keyNode.AppendChild(textNode);
                }
                else {
                    keyElement.InnerText = data;
                }
            }
            catch (Exception e1) {
                string eStr = e1.ToString();
                if (eStr.Length > 1024) {
                    eStr = eStr.Substring(0, 1024);
                }
                MessageBox.Show(eStr, "Profile3");
            }
        }
        /// <summary>
        /// Joins the items with commas and no trailing comma, so {"a","b","c"} becomes "a,b,c". An
        /// empty array gives "", and a null array is caught and written as "". Items that contain a
        /// comma come back split when read.
        /// </summary>
        public void WriteStringArray(string section, string key, string[] data) {
            string result;
            try {
                result = "";
                for (int i = 0; i < data.Length; i++) {
                    result += data[i];
                    if (i == data.Length - 1) {
                        break;
                    }
                    result += ",";
                }
            } catch {
                result = "";
            }
            this.WriteString(section, key, result);
        }
        public void WriteInt(string section, string key, int data) {
            string text;
            try {
                text = data.ToString();
            } catch {
                text = "";
            }
            this.WriteString(section, key, text);
        }
        /// <summary>
        /// Same comma layout as WriteStringArray, so {1,20,3} becomes "1,20,3".
        /// </summary>
        public void WriteIntArray(string section, string key, int[] data) {
            string text;
            try {
                text = "";
                for (int i = 0; i < data.Length; i++) {
                    text = text + data[i].ToString();
                    if (i == (data.Length - 1)) {
                        break;
                    }
                    text = text + ",";
                }
            } catch {
                text = "";
            }
            this.WriteString(section, key, text);
        }
        /// <summary>
        /// Rounds to one decimal place with at least one integer digit, so 3.14159 becomes "3.1"
        /// and 12345.67 becomes "12345.7"; the decimal separator follows the current culture.
        /// </summary>
        public void WriteDouble1(string section, string key, double data) {
            string text;
            try {
                text = data.ToString("####0.0");
            } catch {
                text = "";
            }
            this.WriteString(section, key, text);
        }
        /// <summary>
        /// Written in the same "yyyy/MM/dd" format that ReadDate parses, always with slashes.
        /// </summary>
        public void WriteDate(string section, string key, DateTime day) {
            string text;
            try {
                text = day.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            } catch {
                text = "";
            }
            this.WriteString(section, key, text);
        }
        /// <summary>
        /// Only true writes "1"; false and null both write "0".
        /// </summary>
        public void WriteBool(string section, string key, bool? data) {
            string text = "0";
            if (data == true) {
                text = "1";
            }
            this.WriteString(section, key, text);
        }
        /// <summary>
        /// A missing section or key gives the default; a key element that exists but is empty gives
        /// an empty string, not the default.
        /// </summary>
        public string ReadString(string section, string key, string defaultData="") {
            try {
                if (document.SelectSingleNode(@"/root/" + section) == null) {
                    return defaultData;
                }
                if (document.SelectSingleNode(@"/root/" + section)[key] == null) {
                    return defaultData;
                }
                return document.SelectSingleNode(@"/root/" + section)[key].InnerText;
            }catch (Exception e1) {
                string eStr = e1.ToString();
                if (eStr.Length > 1024) {
                    eStr = eStr.Substring(0, 1024);
                }
                MessageBox.Show(eStr, "Profile4");
            }
            return defaultData;
        }
        /// <summary>
        /// An empty value still splits into one empty item, so a non-null result always has at
        /// least one element.
        /// </summary>
        public string[] ReadStringArray(string section, string key, string defaultData = "") {
            return this.ReadString(section, key, defaultData).Split(',');
        }
        /// <summary>
        /// The default is parsed the same way as a stored value; anything that does not parse,
        /// including the default "", gives 0.
        /// </summary>
        public int ReadInt(string section, string key, string defaultData = "") {
            int value;
            int.TryParse(this.ReadString(section, key, defaultData), out value);
            return value;
        }
        /// <summary>
        /// Each item is parsed on its own and failures become 0, so "1,x,3" gives {1,0,3} and ""
        /// gives {0}.
        /// </summary>
        public int[] ReadIntArray(string section, string key, string defaultData = "") {
            int value;
            string[] items = this.ReadString(section, key, defaultData).Split(',');

            int[] values = new int[items.Length];
            for (int i = 0; i < items.Length; i++) {
                int.TryParse(items[i], out value);
                values[i] = value;
            }
            return values;
        }
        /// <summary>
        /// A stored value that does not parse gives 0, not the default; parsing uses the current
        /// culture, as WriteDouble1 does.
        /// </summary>
        public double ReadDouble1(string section, string key, string defaultData = "0.0") {
            double value;
            if (!double.TryParse(this.ReadString(section, key, defaultData), out value)) {
                return 0;
            }
            return value;
        }
        /// <summary>
        /// Parses with the "en-US" culture. An empty or unparsable value returns today's
        /// date, not the default.
        /// </summary>
        public DateTime ReadDate(string section, string key, string defaultData = "") {
            DateTime date;
            string text = this.ReadString(section, key, defaultData);
            try {
                CultureInfo culture = new CultureInfo("en-US");
                date = DateTime.ParseExact(text, "yyyy/MM/dd", culture);
            } catch {
                date = DateTime.Today;
            }
            return date;
        }
        /// <summary>
        /// The default is first turned into "0" or "1", so a missing key follows the default. Only
        /// the exact text "1" reads as true, so a stored "true" reads as false.
        /// </summary>
        public bool ReadBool(string section, string key, bool? defaultData = true) {
            string text = "0";
            if (defaultData == true) {
                text = "1";
            }
            if (this.ReadString(section, key, text) == "1") {
                return true;
            }
            return false;
        }
    }
}
