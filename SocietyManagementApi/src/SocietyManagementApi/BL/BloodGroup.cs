/*
 * Performs writes and lookups for blood group records, plus a search of blood donors by group
 * through a view. Every method gets its own context from SocietyDbEntities.Get() and disposes it
 * when done. Add, update and delete run SaveChanges inside a transaction. On success they commit
 * and return true. On any exception inside the try block they roll back, log the failing entity as
 * JSON, copy the exception message into ErrorMessage and return false, so callers must check the
 * bool rather than catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SocietyManagement.EN;
using System.Data.Entity;

namespace SocietyManagementApi.BL
{
    public class BloodGroup
    {
        /// <summary>
        /// Set only by the write methods: cleared at the start of each and filled from the
        /// exception when one fails. A second write on the same instance overwrites the previous
        /// message.
        /// </summary>
        public string ErrorMessage = "";
        public bool AddBloodGroup(tblBloodGroup enBloodGroup)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                // Wrapping SaveChanges in a transaction lets the catch undo a partly applied save.
                // Commit must run before the return, or the transaction would be disposed
                // uncommitted.
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        db.tblBloodGroups.Add(enBloodGroup);
                        db.Entry(enBloodGroup).State = EntityState.Added;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enBloodGroup);
                        // Produces a log key such as "BloodGroup.AddBloodGroup" from the runtime
                        // type and the executing method.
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
        public bool UpdateBloodGroup(tblBloodGroup enBloodGroup)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Because the entity is attached and flagged Modified, every mapped column
                        // is written from the object the caller passed. If its key matches no row,
                        // SaveChanges throws and the catch returns false.
                        db.tblBloodGroups.Attach(enBloodGroup);
                        db.Entry(enBloodGroup).State = EntityState.Modified;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enBloodGroup);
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
        public bool DeleteBloodGroup(tblBloodGroup enBloodGroup)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // The DELETE is built from the entity's key; other property values do not
                        // select the row.
                        db.tblBloodGroups.Attach(enBloodGroup);
                        db.Entry(enBloodGroup).State = EntityState.Deleted;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enBloodGroup);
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
        public tblBloodGroup GetData(int iBloodGroupID)
        {
            using(var db = SocietyDbEntities.Get())
            {
                // The ID is matched against the BloodDonorID column; FirstOrDefault returns null
                // when nothing matches.
                var obj = db.tblBloodGroups.Where(p=>p.BloodDonorID == iBloodGroupID).FirstOrDefault();
                return obj;
            }
        }
        /// <summary>
        /// This overload is chosen for a string argument and reads the donor view rather than the
        /// table.
        /// </summary>
        public List<viewBloodDonorList> GetData(string strBloodGroup)
        {
            using (var db = SocietyDbEntities.Get())
            {
                // Exact equality, evaluated by the database, so "A+" matches only rows whose
                // BloodGroup is "A+" under the database's collation. No match gives an empty list.
                var obj = db.viewBloodDonorLists.Where(p => p.BloodGroup == strBloodGroup);
                return obj.ToList();
            }
        }
    }
}
