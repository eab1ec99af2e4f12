using System;

namespace SqlConnLib
{
    public static class CStr
    {
        /// <summary>
        /// when you are saving to the DB, ' sql fails
        /// this extension replaces all of ' to '' to fix so that sql won't fail.
        /// If the string is null or empty, an empty string is returned instead.
        /// </summary>
        /// <param name="strString"></param>
        /// <returns></returns>
        public static string StrReplaceSQuote(this String  strString)
        {
            if (String.IsNullOrEmpty(strString))
            {
                strString = string.Empty;
            }
            else
            { 
              // Quotes are doubled on every call, so escaping twice corrupts text: O'Brien becomes
              // O''Brien, then O''''Brien.
              strString = strString.Replace("'", "''");
            }

            return strString;
        }

    }
}
