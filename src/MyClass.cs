/*
 * Static helpers: finding a path's parent, UTF-8 Base64 encoding and decoding, and extension tests
 * that sort files into images and archives, plus a private generator of time-based file names.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

public class MyClass {
    public MyClass() {
    }

    /// <summary>
    /// Cuts at the last forward slash if there is one, otherwise at the last backslash. So "a/b\c"
    /// gives "a", "a\b\c" gives "a\b", and a name with no separator gives "".
    /// </summary>
    public static string getParent(string soc) {
        int p = soc.LastIndexOf("/");
        if (p >= 0) {
            return soc.Substring(0, p);
        }
        p = soc.LastIndexOf("\\");
        if (p >= 0) {
            return soc.Substring(0, p);
        }
        return "";
    }

    public static string Base64Encode(string str) {
        if (str == null) return "";
        var encoding = new UTF8Encoding();
        return Convert.ToBase64String(encoding.GetBytes(str));
    }

    /// <summary>
    /// Input that is not valid Base64 throws FormatException from Convert.FromBase64String.
    /// </summary>
    public static string Base64Decode(string str) {
        if (str == null) return "";
        var byteArray = Convert.FromBase64String(str);
        var encoding = new UTF8Encoding();
        return encoding.GetString(byteArray);
    }

    /// <summary>
    /// Case-insensitive match on the last extension only, returning 1 for the six listed types and
    /// 0 otherwise; "x.JPG" gives 1 and "x.jpg.txt" gives 0.
    /// </summary>
    public static int checkImageFile(string filename) {
        string ext = Path.GetExtension(filename);
        if (ext.Equals(".jpg", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".jpeg", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".bmp", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".gif", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".png", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".tiff", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// .pdf is not matched here, so CreateIndex tests for PDF first; "x.tar.gz" gives 1 through its
    /// last extension ".gz".
    /// </summary>
    public static int checkCompressFile(string filename) {
        string ext = Path.GetExtension(filename);
        if (ext.Equals(".zip", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".rar", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".7z", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".gz", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".tar", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        if (ext.Equals(".cbz", StringComparison.OrdinalIgnoreCase)) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Builds a name in a honbaco folder under the user's documents folder and creates that folder
    /// if needed. Each part of the current time picks one character from the table, seven
    /// characters in all, with milliseconds in 20 ms steps; the loop retries until no file has that
    /// name.
    /// </summary>
    private string getTimeFilename() {
        string tempDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\honbaco";
        if (!Directory.Exists(tempDir)) Directory.CreateDirectory(tempDir);

        string BASE64HASHTABLE = "0123456789" + "ABCDEFGHIJKLMNOPQRSTUVWXYZ" + "!#$%&'()" + "+,-.;=@[]^_`{} ~";
        string tempFilename;
        do {
            DateTime now = DateTime.Now;
            string base0 = BASE64HASHTABLE[(now.Year - 2020) % 60] + "" + BASE64HASHTABLE[now.Month] + "" + BASE64HASHTABLE[now.Day];
            string base1 = BASE64HASHTABLE[now.Hour] + "" + BASE64HASHTABLE[now.Minute] + "" + BASE64HASHTABLE[now.Second] + "" + BASE64HASHTABLE[now.Millisecond / 20];
            tempFilename = tempDir + "\\" + base0 + base1 + ".txt";
        } while (File.Exists(tempFilename));
        return tempFilename;
    }
}
