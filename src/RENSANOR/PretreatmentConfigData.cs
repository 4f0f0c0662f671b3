/*
 * Persists a single name string in PretreatmentConfigData.txt under the product's user-data
 * folder, with TH_TITLE as the default. ReadUserData creates the file holding the default on first
 * use, and WriteUserData overwrites it; both write through CreateFile.
 */
using System.IO;
using YC.LIB;

namespace RENSANOR
{
    class PretreatmentConfigData
    {
        public static string ReadUserData()
        {
            string strName = "";
            string strFInName = "TH_TITLE";
            string strUserDataPath = Product.UserDataLocation;
            strUserDataPath += ("\\" + "PretreatmentConfigData.txt");
            if (!File.Exists(strUserDataPath))
            {
                CreateFile(strFInName, strUserDataPath);
                strName = strFInName;
            }
            else
            {
                string[] strFileDatas = File.ReadAllLines(strUserDataPath);
                // Only a file of exactly one line is honored; an empty or multi-line file yields
                // the default and is not rewritten.
                if (strFileDatas.Length == 1)
                    strName = strFileDatas[0];
                else
                    strName = strFInName;
            }
            return strName;
        }
        public static void WriteUserData(string strFileData)
        {
            if (strFileData == "" || strFileData == null)
            {
                strFileData = "TH_TITLE";
            }
            string strUserDataPath = Product.UserDataLocation;
            strUserDataPath += ("\\" + "PretreatmentConfigData.txt");
            CreateFile(strFileData, strUserDataPath);
        }
        private static void CreateFile(string strData, string strUserDataPath)
        {
            // FileMode.Create truncates an existing file, so each write replaces the whole content
            // with one line.
            FileStream fs = new FileStream(strUserDataPath, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine(strData);
            sw.Flush();
            sw.Close();
            fs.Close();
        }
    }
}
