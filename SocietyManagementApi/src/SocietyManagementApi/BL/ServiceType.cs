/*
 * Covers insert, update and delete of service type rows, fetching a single type by ID, and listing
 * all types sorted by description. Each call gets a context from SocietyDbEntities.Get() and
 * disposes it before returning. The write methods share one flow: they stage the entity, save and
 * commit inside a transaction, and return true. On any exception in that block they roll back, log
 * the entity's JSON with the method name and exception, set ErrorMessage and return false instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SocietyManagement.EN;
using System.Data.Entity;

namespace SocietyManagementApi.BL
{
    public class ServiceType
    {
        /// <summary>
        /// Instance state shared by the three write methods: emptied when each starts and set to
        /// the exception message when it fails. Read it after a false result, before the next
        /// write.
        /// </summary>
        public string ErrorMessage = "";
        public bool AddServiceType(tblServiceType enServiceType)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                // The explicit transaction lets the catch roll back a failed save; Commit runs
                // before the return, and the using block then disposes the transaction.
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        db.tblServiceTypes.Add(enServiceType);
                        db.Entry(enServiceType).State = EntityState.Added;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enServiceType);
                        // For example "ServiceType.AddServiceType", built from the object's
                        // runtime type and the executing method.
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
        public bool UpdateServiceType(tblServiceType enServiceType)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Attaching as Modified sends every mapped column to the database for the
                        // row with this key. Set all fields before calling, not just the changed
                        // ones. A nonexistent key throws inside SaveChanges, giving false.
                        db.tblServiceTypes.Attach(enServiceType);
                        db.Entry(enServiceType).State = EntityState.Modified;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enServiceType);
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
        public bool DeleteServiceType(tblServiceType enServiceType)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // The row to delete is found by key alone; if it is already gone,
                        // SaveChanges throws and the method returns false.
                        db.tblServiceTypes.Attach(enServiceType);
                        db.Entry(enServiceType).State = EntityState.Deleted;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enServiceType);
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
        public tblServiceType GetData(int iServiceTypeID)
        {
            using(var db = SocietyDbEntities.Get())
            {
                // Yields null for an ID that matches no service type.
                var obj = db.tblServiceTypes.Where(p=>p.ServiceTypeID == iServiceTypeID).FirstOrDefault();
                return obj;
            }
        }
        public List<tblServiceType> GetServiceTypeList()
        {
            using (var db = SocietyDbEntities.Get())
            {
                // The sort is done by the database, ascending by ServiceTypeDescription. Unlike
                // the other list queries here, this one returns table entities rather than view
                // rows.
                var obj = (from p in db.tblServiceTypes
                           orderby p.ServiceTypeDescription
                           select p);
                // Materialises the sorted rows while the context is open; an empty table yields an
                // empty list.
                return obj.ToList();
            }
        }
    }
}
