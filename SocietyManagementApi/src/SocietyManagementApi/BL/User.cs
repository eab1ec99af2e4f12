/*
 * Handles data access for tblUsers. Add, update and delete each open their own context and an
 * explicit transaction, and return true after the commit. On any exception they roll back, log the
 * method name and the user as JSON through ErrorLog.AddErrorLog, store ex.Message in ErrorMessage
 * and return false. The lookups open a context per call and return the first matching user or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using SocietyManagement.EN;
namespace SocietyManagementApi.BL
{
    public class User
    {
        /// <summary>
        /// Per instance. Each write method clears it at the start, so it holds only the message
        /// from that call's failure. The lookup methods do not touch it.
        /// </summary>
        public string ErrorMessage = "";
        /// <summary>
        /// Addusers
        /// </summary>
        /// <param name="enUser"></param>
        /// <returns></returns>
        public bool AddUser(tblUser enUser)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (var tr = db.Database.BeginTransaction())
                {
                    try
                    {
                        db.tblUsers.Add(enUser);
                        db.Entry(enUser).State = System.Data.Entity.EntityState.Added;
                        db.SaveChanges();
                        tr.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        tr.Rollback();
                        // ToJson returns "" if serialization fails, so the error is still logged
                        // without the request body.
                        var strRequest = enUser.ToJson();
                        // Gives "User.AddUser"; a derived class would show its own type name
                        // before the dot.
                        var strFunction = this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(strFunction, ex, strRequest);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Updateusers
        /// </summary>
        /// <param name="enUser"></param>
        /// <returns></returns>
        public bool UpdateUser(tblUser enUser)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (var tr = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Marking the entity Modified writes every mapped column. enUser must
                        // therefore carry full values, and its key must match an existing row.
                        // Otherwise the save fails and the method returns false.
                        db.tblUsers.Attach(enUser);
                        db.Entry(enUser).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        tr.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        tr.Rollback();
                        var strRequest = enUser.ToJson();
                        var strFunction = this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(strFunction, ex, strRequest);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// DeleteUser
        /// </summary>
        /// <param name="enUser"></param>
        /// <returns></returns>
        public bool DeleteUser(tblUser enUser)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (var tr = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Only the key must be set for a delete. If no row matches, SaveChanges
                        // throws and the method returns false.
                        db.tblUsers.Attach(enUser);
                        db.Entry(enUser).State = System.Data.Entity.EntityState.Deleted;
                        db.SaveChanges();
                        tr.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        tr.Rollback();
                        var strRequest = enUser.ToJson();
                        var strFunction = this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(strFunction, ex, strRequest);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// GetUser
        /// </summary>
        /// <param name="iUserID"></param>
        /// <returns></returns>
        public tblUser GetData(int iUserID)
        {
            using (var db = SocietyDbEntities.Get())
            {
                var enUsers = db.tblUsers.Where(obj => obj.UserID == iUserID);
                // FirstOrDefault runs the query before the context is disposed. It returns null
                // when no user has this ID.
                return enUsers.FirstOrDefault();
            }
        }
        /// <summary>
        /// GetUserByMAC
        /// </summary>
        /// <param name="strMAC"></param>
        /// <returns></returns>
        public tblUser GetUserByMAC(string strMAC)
        {
            using (var db = SocietyDbEntities.Get())
            {
                // If several users share the same MAC value, one of them is returned with no
                // defined order.
                var enUsers = db.tblUsers.Where(obj => obj.strMac == strMAC);
                return enUsers.FirstOrDefault();
            }
        }

        public tblUser GetData(string strUserName, string strPassword)
        {
            using (var db = SocietyDbEntities.Get())
            {
                // Both fields must match exactly as the database compares them, so collation
                // decides case sensitivity.
                var enUsers = db.tblUsers.Where(obj => obj.UserName == strUserName && obj.Password == strPassword);
                var enUser = enUsers.FirstOrDefault();
                if (enUser != null)
                {
                    return enUser;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
