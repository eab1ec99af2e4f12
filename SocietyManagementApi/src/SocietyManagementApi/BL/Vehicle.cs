/*
 * Manages vehicle rows: add, update and delete through transactional saves, fetch one by ID, and
 * search a vehicle list view either by apartment or by part of the vehicle number. Each method
 * gets a context from SocietyDbEntities.Get() and disposes it before it returns. A write method
 * commits and returns true when SaveChanges succeeds. Otherwise it rolls back, logs the method
 * name, the exception and the entity as JSON, keeps the message in ErrorMessage and returns false,
 * so the bool is the only failure signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SocietyManagement.EN;
using System.Data.Entity;

namespace SocietyManagementApi.BL
{
    public class Vehicle
    {
        /// <summary>
        /// Message from the most recent failed write on this instance. It is reset by each write
        /// method and untouched by the queries.
        /// </summary>
        public string ErrorMessage = "";
        public bool AddVehicle(tblVehicle enVehicle)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                // SaveChanges and Commit run inside this transaction so that any exception can be
                // rolled back in the catch before it is logged.
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        db.tblVehicles.Add(enVehicle);
                        db.Entry(enVehicle).State = EntityState.Added;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enVehicle);
                        // Log key example: "Vehicle.AddVehicle", from the runtime type name and
                        // the executing method's name.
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
        public bool UpdateVehicle(tblVehicle enVehicle)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Flagging the attached entity Modified makes SaveChanges overwrite every
                        // mapped column of the row with this key, including values the caller left
                        // at their defaults. If no row has the key, the save throws and false is
                        // returned.
                        db.tblVehicles.Attach(enVehicle);
                        db.Entry(enVehicle).State = EntityState.Modified;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enVehicle);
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
        public bool DeleteVehicle(tblVehicle enVehicle)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // SaveChanges issues a DELETE keyed on the entity's key, so the caller
                        // need only fill in the key. A key with no row fails like an update.
                        db.tblVehicles.Attach(enVehicle);
                        db.Entry(enVehicle).State = EntityState.Deleted;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enVehicle);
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
        public tblVehicle GetData(int iVehicleID)
        {
            using(var db = SocietyDbEntities.Get())
            {
                // Null when no vehicle has this ID.
                var obj = db.tblVehicles.Where(p=>p.VehicleID == iVehicleID).FirstOrDefault();
                return obj;
            }
        }
        /// <summary>
        /// The int overload is an exact match on ApartmentID; an apartment with no vehicles gives
        /// an empty list.
        /// </summary>
        public List<viewVehicleList> GetVehicleList(int ApartmentID)
        {
            using (var db = SocietyDbEntities.Get())
            {
                var obj = db.viewVehicleLists.Where(p => p.ApartmentID == ApartmentID);
                return obj.ToList();
            }
        }
        /// <summary>
        /// The string overload searches by a fragment of the vehicle number instead of an
        /// apartment.
        /// </summary>
        public List<viewVehicleList> GetVehicleList(string strVehicleNumber)
        {
            using (var db = SocietyDbEntities.Get())
            {
                // Contains becomes a substring match in the database. For example, "12" matches
                // both "MH12AB1234" and "KA01XY4312", and an empty string matches every row with a
                // non-null VehicleNo.
                var obj = db.viewVehicleLists.Where(p => p.VehicleNo.Contains(strVehicleNumber));
                return obj.ToList();
            }
        }
    }
}
