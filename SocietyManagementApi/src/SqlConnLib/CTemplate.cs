using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SqlConnLib
{
    public class CTemplate
    {
        /// <summary>
        /// convert a template to a string 
        /// the template will contain keys as enum key which will be used as replacement string 
        /// </summary>
        ///<typeparam name="TEnumTemplateKey"> a template may support multiple keys </typeparam>
        ///<param name="strPath"> full path for the template file </param>
        ///<param name="keyPairValue"> list of KeyValue </param>
        /// <returns></returns>
        public static string SetKeyPariValue<TEnumTemplateKey>(String strPath, List<KeyValuePair<TEnumTemplateKey, string>> keyPairValue)
        {
            String strString = string.Empty;
            using (StreamReader sr = new StreamReader(strPath))
            {
                strString = sr.ReadToEnd();
            }
            foreach (KeyValuePair<TEnumTemplateKey, string> keyValue in keyPairValue)
            {
               strString = Regex.Replace(strString, keyValue.Key.ToString(), keyValue.Value.Replace("$", "$$"));
            }

            return strString;
        }
    }
}
