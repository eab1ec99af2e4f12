/*
 * Static file-system helpers: an existence check that treats a null or empty path as missing, a
 * directory creator that reports true whether the directory already existed or was just made, and
 * a whole-file text reader.
 */
using System;
using System.IO;

namespace SqlConnLib
{
    public class CFile
    {
        public static Boolean TFileExists(String strFilePath)
        {
            if (string.IsNullOrEmpty(strFilePath))
            {
                return false;
            }
            return File.Exists(strFilePath);
        }

        public static Boolean TMakeDir(String strDirPath)
        {
            if (!string.IsNullOrEmpty(strDirPath))
            {
                DirectoryInfo di = new DirectoryInfo(strDirPath);
                if (di.Exists)
                {
                    return true;
                }
                // Create also builds any missing parent directories, and an exception from it
                // propagates rather than turning into false.
                di.Create();
                return true;
            }
            return false;
        }

        static public String StrReadFile(String strFilePath)
        {
            String strFile=string.Empty;
            // A missing or unreadable file throws here; nothing in this method catches it, so the
            // caller gets the exception.
            using (StreamReader oStreamReader = new StreamReader(strFilePath))
            {
                strFile = oStreamReader.ReadToEnd();
            }
            return strFile;
        }
    }
}
