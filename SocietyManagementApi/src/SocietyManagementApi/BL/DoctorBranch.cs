/*
 * Writes and reads doctor-branch rows with Entity Framework, opening a new context for each call
 * and disposing it before returning. Every write follows one pattern: begin a transaction, set the
 * entity's state, save and commit, or on any exception roll back, log the entity as JSON with a
 * Class.Method label, copy the message into ErrorMessage and return false. Readers run without a
 * transaction, and the entities they return have no live context behind them. Only ErrorMessage
 * outlives a call.
 */
using SocietyManagement.EN;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace SocietyManagementApi.BL
{
    public class DoctorBranch
    {
        /// <summary>
        /// Cleared at the start of each write and set to ex.Message when that write fails, so it
        /// holds the outcome of the latest write on this instance; reads never touch it.
        /// </summary>
        public string ErrorMessage = "";

        public bool AddDoctorBranch(tblDoctorBranch enDoctorBranch) {
            ErrorMessage = "";
            // If Get() or BeginTransaction throws, the exception is outside the try, so it reaches
            // the caller instead of producing false, and ErrorMessage stays empty.
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblDoctorBranches.Add(enDoctorBranch);
                        ob.Entry(enDoctorBranch).State = EntityState.Added;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enDoctorBranch);
                        // The label is built from the runtime type and this method, e.g.
                        // "DoctorBranch.AddDoctorBranch"; a subclass instance would log under its
                        // own type name.
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public bool UpdateDoctorBranch(tblDoctorBranch enDoctorBranch) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblDoctorBranches.Attach(enDoctorBranch); 
                        // Attaching and then marking Modified makes SaveChanges update every
                        // mapped column from the passed object, so the caller must send a fully
                        // filled entity. A key that matches no row makes EF raise an exception for
                        // zero rows affected, which the catch turns into false.
                        ob.Entry(enDoctorBranch).State = EntityState.Modified;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enDoctorBranch);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public bool DeleteDoctorBranch(tblDoctorBranch enDoctorBranch) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblDoctorBranches.Attach(enDoctorBranch); 
                        // SaveChanges issues a DELETE for the row that matches the attached
                        // entity's key.
                        ob.Entry(enDoctorBranch).State = EntityState.Deleted;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enDoctorBranch);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public tblDoctorBranch GetData(int iDoctorBranchID) {
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                // FirstOrDefault gives null when no branch has this ID, so callers must check
                // before using it.
                var lst = (from obj in ob.tblDoctorBranches where obj.DoctorBranchID == iDoctorBranchID select obj);
                return lst.FirstOrDefault();
            }
        }

        public List<tblDoctorBranch> GetDoctorBranchList() {
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                // Sorted by BranchDescription; ToList returns an empty list, never null, when the
                // table has no rows.
                var lst = (from obj in ob.tblDoctorBranches orderby obj.BranchDescription select obj);
                return lst.ToList();
            }
        }
    }
}
