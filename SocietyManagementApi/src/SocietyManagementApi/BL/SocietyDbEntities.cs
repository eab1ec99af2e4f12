/*
 * Builds Entity Framework contexts and GenSql helpers, using the connection strings in the static
 * fields when they are set and the parameterless constructors otherwise. It also adds JSON
 * extension methods that return an empty string or a default value instead of throwing.
 */
using Newtonsoft.Json;
using SocietyManagement.EN;
using SqlConnLib;
using System;
using System.Security.Cryptography;
using System.Transactions;
using System.Web;
using System.Runtime.Serialization.Configuration;
using System.Xml.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Http;
using System.Net.Http;

namespace SocietyManagementApi.BL
{
    public static class SocietyDbEntities
    {
        /// <summary>
        /// When empty, Get() falls back to the context's parameterless constructor. Setting it
        /// affects every later call from every caller.
        /// </summary>
        public static string strEntitiesConnectionString = "";
        public static string strConnectionString = "";

        public static SocietyManagement.EN.SocietyDbEntities Get()
        {
            SocietyManagement.EN.SocietyDbEntities db;
            if (!string.IsNullOrEmpty(strEntitiesConnectionString))
            {
                db = new SocietyManagement.EN.SocietyDbEntities(strEntitiesConnectionString);
            }
            else
            {
                db = new SocietyManagement.EN.SocietyDbEntities();
            }
            // Every context gets a 180-second command timeout, which replaces the provider
            // default.
            db.Database.CommandTimeout = 180;
            return db;
        }

        public static GenSql GetGenSql()
        {
            if (!string.IsNullOrEmpty(strConnectionString))
            {
                return new GenSql(strConnectionString);
            }
            else
            {
                return new GenSql();
            }
        }

        public static string ToJson(this Object obj)
        {
            try
            {
                // Any serialization failure, such as a property getter that throws, is swallowed
                // and gives "".
                return JsonConvert.SerializeObject(obj);
            }
            catch
            {

            }
            return "";
        }
        /// <summary>
        /// Takes precedence for string receivers. The string becomes a quoted JSON literal, so abc
        /// turns into "abc" with the quotes included.
        /// </summary>
        public static string ToJson(this string obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj);
            }
            catch
            {

            }
            return "";
        }

        /// <summary>
        /// Malformed JSON gives default(T), which is null for reference types, so callers must
        /// check for null. The new() constraint is not used by the body.
        /// </summary>
        public static T TryParseJson<T>(this string strJsonText) where T : new()
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(strJsonText);
            }
            catch { }
            return default(T);
        }
        /// <summary>
        /// ReadUncommitted lets reads inside such a transaction see rows that other transactions
        /// have not yet committed.
        /// </summary>
        public static System.Transactions.TransactionOptions to = new System.Transactions.TransactionOptions()
        {
            IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted
        };
    }
}
