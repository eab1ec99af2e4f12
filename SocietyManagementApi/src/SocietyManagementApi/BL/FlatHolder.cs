/*
 * Stores, edits, removes and looks up flat-holder records through Entity Framework, with a fresh
 * context for each call. Each write runs inside its own database transaction: on success it
 * commits and returns true; on any exception it rolls back, logs the serialized entity and method
 * name, keeps the exception text in ErrorMessage and returns false. Lookups read the table by key,
 * or read the flat-holder list view filtered by apartment.
 */
using SocietyManagement.EN;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace SocietyManagementApi.BL
{
    public class FlatHolder
    {
        /// <summary>
        /// This is an instance field, so two writes running at the same time on one instance would
        /// overwrite each other's result here.
        /// </summary>
        public string ErrorMessage = "";

        public bool AddFlatHolder(tblFlatHolder enFlatHolder) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        // Add puts the entity in the Added state, so SaveChanges inserts it. If
                        // the key is store-generated, EF writes the new value back into
                        // enFlatHolder.
                        ob.tblFlatHolders.Add(enFlatHolder);
                        ob.Entry(enFlatHolder).State = EntityState.Added;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Undo the failed insert before logging. The using blocks then dispose the
                        // transaction and the context.
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enFlatHolder);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public bool UpdateFlatHolder(tblFlatHolder enFlatHolder) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        // Attach tracks the passed object as unchanged, and switching it to
                        // Modified marks all its properties. The UPDATE therefore sends every
                        // column, including any the caller left at default.
                        ob.tblFlatHolders.Attach(enFlatHolder); 
                        ob.Entry(enFlatHolder).State = EntityState.Modified;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enFlatHolder);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public bool DeleteFlatHolder(tblFlatHolder enFlatHolder) {
            ErrorMessage = "";
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                using (DbContextTransaction dbTransaction = ob.Database.BeginTransaction())
                {
                    try
                    {
                        ob.tblFlatHolders.Attach(enFlatHolder); 
                        // A key with no matching row makes SaveChanges fail, so the method returns
                        // false instead of silently succeeding.
                        ob.Entry(enFlatHolder).State = EntityState.Deleted;
                        ob.SaveChanges();
                        dbTransaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        dbTransaction.Rollback();
                        string argument = SocietyDbEntities.ToJson(enFlatHolder);
                        string functionName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                        ErrorLog.AddErrorLog(functionName, ex, argument);
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return false;
        }

        public tblFlatHolder GetData(int iFlatHolderID) {
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                // Null when no flat holder has iFlatHolderID.
                var lst = (from obj in ob.tblFlatHolders where obj.FlatHolderID == iFlatHolderID select obj);
                return lst.FirstOrDefault();
            }
        }

        public List<viewFlatHolderList> GetFlatHolderList(int ApartmentID) {
            using (SocietyManagement.EN.SocietyDbEntities ob = SocietyDbEntities.Get())
            {
                // Reads the list view, not the table. It keeps only rows for the given
                // ApartmentID, sorted by FlatNo. An apartment with no rows gives an empty list.
                var lst = (from obj in ob.viewFlatHolderLists where obj.ApartmentID == ApartmentID orderby obj.FlatNo select obj);
                return lst.ToList();
            }
        }
    }
}
