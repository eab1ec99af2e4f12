/*
 * Keeps security-guard records in step with the database through Entity Framework, with a new
 * context opened and disposed inside every method. Each write wraps one SaveChanges in its own
 * transaction and reports through its bool result. On failure it rolls back, logs the entity as
 * JSON under a Class.Method label, sets ErrorMessage and returns false. Reads fetch one guard by
 * ID or the whole guard list view.
 */
using SocietyManagement.EN;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace SocietyManagementApi.BL
{
    public class SecurityGuard
    {
        /// <summary>
        /// Reset at the start of every write; read it only after a false return.
        /// </summary>
        public string ErrorMessage = "";

        public bool AddSecurityGuard(tblSecurityGuard enSecurityGuard) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        // Tracked as Added, so SaveChanges emits an INSERT; a duplicate key or
                        // constraint breach throws and ends in the catch.
                        ob.tblSecurityGuards.Add(enSecurityGuard);
                        ob.Entry(enSecurityGuard).State = EntityState.Added;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enSecurityGuard);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public bool UpdateSecurityGuard(tblSecurityGuard enSecurityGuard) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblSecurityGuards.Attach(enSecurityGuard); 
                        // All mapped columns go into the UPDATE, taken from this object, so unset
                        // properties overwrite stored values.
                        ob.Entry(enSecurityGuard).State = EntityState.Modified;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enSecurityGuard);
                        // Here the label becomes "SecurityGuard.UpdateSecurityGuard" from the
                        // runtime type name and the current method name.
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public bool DeleteSecurityGuard(tblSecurityGuard enSecurityGuard) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblSecurityGuards.Attach(enSecurityGuard); 
                        // A missing row makes SaveChanges throw, and the method returns false.
                        ob.Entry(enSecurityGuard).State = EntityState.Deleted;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enSecurityGuard);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public tblSecurityGuard GetData(int iSecurityGuardID) {
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                var lst = (from obj in ob.tblSecurityGuards where obj.SecurityGuardID == iSecurityGuardID select obj);
                // FirstOrDefault gives null if the ID is unknown.
                return lst.FirstOrDefault();
            }
        }

        public List<viewSecurityGuardList> GetSecurityGuardList() {
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                // Returns every row of the guard list view with no filter or orderby. The row
                // order follows the database, and the whole view is loaded into memory.
                var lst = (from obj in ob.viewSecurityGuardLists select obj);
                return lst.ToList();
            }
        }
    }
}
