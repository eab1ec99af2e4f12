/*
 * Handles hospital records in one short-lived Entity Framework context per call. Insert, update
 * and delete each save inside an explicit transaction that commits on success. On any exception
 * the transaction rolls back, the entity and method name are logged, ErrorMessage takes the
 * exception text and the method returns false. Two lookups return one hospital by ID or the
 * hospital list view for a doctor branch.
 */
using SocietyManagement.EN;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace SocietyManagementApi.BL
{
    public class Hospitals
    {
        /// <summary>
        /// Empty after a successful write, or the last failure's message after a false return.
        /// </summary>
        public string ErrorMessage = "";

        public bool AddHospitals(tblHospital enHospitals) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblHospitals.Add(enHospitals);
                        ob.Entry(enHospitals).State = EntityState.Added;
                        ob.SaveChanges();
                        // SaveChanges ran inside this transaction, so nothing is durable until
                        // Commit; a failure before this point is undone by the Rollback in the
                        // catch.
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        // The exact values sent are logged as JSON to trace the failure. If ToJson
                        // or AddErrorLog itself throws, that exception leaves the method and
                        // ErrorMessage is not set.
                        string argument = SocietyDbEntities.ToJson(enHospitals);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public bool UpdateHospitals(tblHospital enHospitals) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblHospitals.Attach(enHospitals); 
                        // Every mapped column is overwritten with the values on enHospitals, so
                        // partial objects erase stored data.
                        ob.Entry(enHospitals).State = EntityState.Modified;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enHospitals);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public bool DeleteHospitals(tblHospital enHospitals) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblHospitals.Attach(enHospitals); 
                        // Deleted on an attached entity removes the row with its key at
                        // SaveChanges.
                        ob.Entry(enHospitals).State = EntityState.Deleted;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enHospitals);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public tblHospital GetData(int iHospitalsID) {
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                var lst = (from obj in ob.tblHospitals where obj.HospitalID == iHospitalsID select obj);
                // Returns null when no hospital has this ID.
                return lst.FirstOrDefault();
            }
        }

        public List<viewHospitalList> GetHospitalsList(int SocietyID, int DoctorBranchID) {
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                // Rows are matched on DoctorBranchID and returned without an orderby, so their
                // order is whatever the database gives. A branch with no hospitals yields an empty
                // list.
                var lst = (from obj in ob.viewHospitalLists where obj.DoctorBranchID == DoctorBranchID
                           select obj);
                return lst.ToList();
            }
        }
    }
}
