/*
 * Handles adding, changing and removing apartment rows, and reading them back as a single entity
 * or as a full list from a view. Each method gets a context from SocietyDbEntities.Get() and
 * disposes it before returning. The three write methods follow one pattern. They stage the entity
 * with an EntityState and call SaveChanges inside an explicit transaction. On success they commit
 * and return true; on an exception they roll back, log the entity as JSON, store the message in
 * ErrorMessage and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SocietyManagement.EN;
using System.Data.Entity;

namespace SocietyManagementApi.BL
{
    public class Apartment
    {
        /// <summary>
        /// Holds the message of the last failed write on this instance. Each write method clears it
        /// on entry and the read methods never touch it, so read it right after the write it
        /// belongs to.
        /// </summary>
        public string ErrorMessage = "";
        public bool AddApartment(tblApartment enApartment)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                // The save runs inside this transaction so the catch can roll it back. Returning
                // true from inside the using block disposes the transaction only after Commit has
                // run.
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        db.tblApartments.Add(enApartment);
                        db.Entry(enApartment).State = EntityState.Added;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enApartment);
                        // Joins the runtime type name and the current method name into the log
                        // key, for example "Apartment.AddApartment".
                        string strFunctionName = this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(strFunctionName,
                                        ex,
                                        strData);
                        ErrorMessage = ex.Message;
                    }
                }
                // Reached only after the catch has rolled back, logged and set ErrorMessage.
                return false;
            }
        }
        public bool UpdateApartment(tblApartment enApartment)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Attach plus Modified marks every property as changed, so SaveChanges
                        // writes all mapped columns of the row matching the entity's key. Any
                        // property the caller left unset overwrites the stored value. If no row
                        // has that key, EF treats the zero rows affected as an exception and the
                        // method returns false.
                        db.tblApartments.Attach(enApartment);
                        db.Entry(enApartment).State = EntityState.Modified;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enApartment);
                        string strFunctionName = this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(strFunctionName,
                                        ex,
                                        strData);
                        ErrorMessage = ex.Message;
                    }
                }
                return false;
            }
        }
        public bool DeleteApartment(tblApartment enApartment)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Only the key is needed here: SaveChanges issues a DELETE for the row
                        // with the entity's key. A missing row fails the same way as in
                        // UpdateApartment.
                        db.tblApartments.Attach(enApartment);
                        db.Entry(enApartment).State = EntityState.Deleted;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enApartment);
                        string strFunctionName = this.GetType().Name + "." + MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(strFunctionName,
                                        ex,
                                        strData);
                        ErrorMessage = ex.Message;
                    }
                }
                return false;
            }
        }
        public tblApartment GetData(int iApartmentID)
        {
            using(var db = SocietyDbEntities.Get())
            {
                // FirstOrDefault yields null when no apartment has this ID, so callers must check
                // for null.
                var obj = db.tblApartments.Where(p=>p.ApartmentID == iApartmentID).FirstOrDefault();
                return obj;
            }
        }
        public List<viewApartmentList> GetApartmentList()
        {
            using (var db = SocietyDbEntities.Get())
            {
                // Every row of the view is returned, with no filter and no explicit ordering; an
                // empty view gives an empty list.
                var obj = (from p in db.viewApartmentLists
                           select p);
                // ToList runs the query while db is still open; handing back the unexecuted query
                // would fail once the using block disposes the context.
                return obj.ToList();
            }
        }
    }
}
