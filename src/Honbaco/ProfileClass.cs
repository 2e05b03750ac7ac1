using System;
using System.Xml;
using System.Windows;
using System.IO;
using System.Globalization;

namespace Honbaco {
    /// <summary>
    /// Stores settings in Profile.xml as /root/section/key elements with text content.
    /// </summary>
    public class ProfileClass {
        private XmlDocument document;
        private string currentFolder;
        public ProfileClass() {
            currentFolder = "";
            document = new XmlDocument();
        }

        /// <summary>
        /// Loads Profile.xml from the working directory when no folder is given. A missing file
        /// starts an empty root. Other errors show a message and leave the document as it was, and
        /// the method always returns true.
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
                XmlComment comment = document.CreateComment("--");
                XmlElement element1 = document.CreateElement(@"root");
                document.AppendChild(element1);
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
        /// <summary>
        /// With no folder given, this saves to the folder passed to the last Load. If that was
        /// empty, Path.Combine yields a relative "Profile.xml".
        /// </summary>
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
        /// Creates the section and key elements when they are missing. Section and key are put into
        /// XPath and used as element names, so they must be valid XML names.
        /// </summary>
        public void WriteString(string section, string key, string data) {
            try {
                XmlNode topNode = document.SelectSingleNode(@"/root/" + section);
                if(topNode == null) {
                    XmlElement element2 = document.CreateElement(section); //CreateElement，<小分类>创建元素节点 
                    // DocumentElement is null if no root was created, and the message box then
                    // reports the exception.
                    document.DocumentElement.AppendChild(element2); //AppendChild 将集合中第child个子节点添加到当前节点的最后一个子节点(子节点予以排列)
                    topNode = document.SelectSingleNode(@"/root/" + section);
                }
                XmlElement element1 = topNode[key];
                if (element1 == null) {
                    element1 = document.CreateElement(key);
                    XmlNode node1 = topNode.AppendChild(element1);
                    XmlText text1 = document.CreateTextNode(data);
                    node1.AppendChild(text1);
                }
                else {
                    element1.InnerText = data;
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
        /// Values are joined with commas and not escaped, so a value containing a comma splits into
        /// extra items when read back. A null array stores an empty string.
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
            string str1;
            try {
                str1 = data.ToString();
            } catch {
                str1 = "";
            }
            this.WriteString(section, key, str1);
        }
        public void WriteIntArray(string section, string key, int[] data) {
            string str1;
            try {
                str1 = "";
                for (int num1 = 0; num1 < data.Length; num1++) {
                    str1 = str1 + data[num1].ToString();
                    if (num1 == (data.Length - 1)) {
                        break;
                    }
                    str1 = str1 + ",";
                }
            } catch {
                str1 = "";
            }
            this.WriteString(section, key, str1);
        }
        /// <summary>
        /// Stores one decimal place, so for example 12.345 is saved as "12.3".
        /// </summary>
        public void WriteDouble1(string section, string key, double data) {
            string str1;
            try {
                str1 = data.ToString("####0.0");
            } catch {
                str1 = "";
            }
            this.WriteString(section, key, str1);
        }
        /// <summary>
        /// Written in the same "yyyy/MM/dd" format that ReadDate parses, always with slashes.
        /// </summary>
        public void WriteDate(string section, string key, DateTime day) {
            string str1;
            try {
                str1 = day.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            } catch {
                str1 = "";
            }
            this.WriteString(section, key, str1);
        }
        /// <summary>
        /// Null and false are both stored as "0".
        /// </summary>
        public void WriteBool(string section, string key, bool? data) {
            string str1 = "0";
            if ((data != null) && (((bool)data) == true)) {
                str1 = "1";
            }
            this.WriteString(section, key, str1);
        }
        /// <summary>
        /// Returns the default when the section or key is missing.
        /// </summary>
        public string ReadString(string section, string key, string defualtData="") {
            try {
                if (document.SelectSingleNode(@"/root/" + section) == null) {
                    return defualtData;
                }
                if (document.SelectSingleNode(@"/root/" + section)[key] == null) {
                    return defualtData;
                }
                return document.SelectSingleNode(@"/root/" + section)[key].InnerText;
            }catch (Exception e1) {
                string eStr = e1.ToString();
                if (eStr.Length > 1024) {
                    eStr = eStr.Substring(0, 1024);
                }
                MessageBox.Show(eStr, "Profile4");
            }
            return defualtData;
        }
        /// <summary>
        /// An empty stored value gives a one-item array holding an empty string, never an empty
        /// array.
        /// </summary>
        public string[] ReadStringArray(string section, string key, string defualtData = "") {
            return this.ReadString(section, key, defualtData).Split(',');
        }
        /// <summary>
        /// Any text that does not parse as an int, including the empty default, gives 0.
        /// </summary>
        public int ReadInt(string section, string key, string defualtData = "") {
            int num1;
            int.TryParse(this.ReadString(section, key, defualtData), out num1);
            return num1;
        }
        /// <summary>
        /// Items that do not parse become 0, and an empty value gives { 0 }.
        /// </summary>
        public int[] ReadIntArray(string section, string key, string defualtData = "") {
            int num1;
            int[] numArray1 = null;
            string[] textArray1 = this.ReadString(section, key, defualtData).Split(',');

            numArray1 = new int[textArray1.Length];
            for (int num2 = 0; num2 < textArray1.Length; num2++) {
                int.TryParse(textArray1[num2], out num1);
                numArray1[num2] = num1;
            }
            return numArray1;
        }
        /// <summary>
        /// Parses with the current culture and returns 0 on failure.
        /// </summary>
        public double ReadDouble1(string section, string key, string defualtData = "0.0") {
            double num1;
            if (!double.TryParse(this.ReadString(section, key, defualtData), out num1)) {
                return 0;
            }
            return num1;
        }
        /// <summary>
        /// Parses with the invariant "en-US" culture. An empty or unparsable value returns today's
        /// date, not the default.
        /// </summary>
        public DateTime ReadDate(string section, string key, string defualtData = "") {
            DateTime time1;
            string text1 = this.ReadString(section, key, defualtData);
            try {
                CultureInfo info1 = new CultureInfo("en-US");
                time1 = DateTime.ParseExact(text1, "yyyy/MM/dd", info1);
            } catch {
                time1 = new DateTime();
                time1 = DateTime.Today;
            }
            return time1;
        }
        /// <summary>
        /// Only "1" reads as true. A missing key falls back to the default, and a null default
        /// counts as false.
        /// </summary>
        public bool ReadBool(string section, string key, bool? defualtData = true) {
            string text1 = "0";
            if ((defualtData != null) && (((bool)defualtData) == true)) {
                text1 = "1";
            }
            if (this.ReadString(section, key, text1) == "1") {
                return true;
            }
            return false;
        }
    }
}
