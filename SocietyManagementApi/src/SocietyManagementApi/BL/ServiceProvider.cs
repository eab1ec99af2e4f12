/*
 * Handles inserting, updating and deleting service provider rows, fetching one by ID, and listing
 * providers of one service type within one society through a view. Each method gets a context from
 * SocietyDbEntities.Get() and disposes it before returning. The write methods apply an EntityState
 * and save inside an explicit transaction. They commit and return true on success. On an exception
 * they roll back, pass the method name, the exception and the entity's JSON to
 * ErrorLog.AddErrorLog, keep the exception message in ErrorMessage and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SocietyManagement.EN;
using System.Data.Entity;

namespace SocietyManagementApi.BL
{
    public class ServiceProvider
    {
        /// <summary>
        /// Carries the last write failure's message for this instance. Each write method resets it
        /// to empty first, so an empty value after a true result means no error.
        /// </summary>
        public string ErrorMessage = "";
        public bool AddServiceProvider(tblServiceProvider enServiceProvider)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                // SaveChanges runs inside this transaction so the catch can roll it back. The
                // transaction is disposed when the method returns from inside this block.
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        db.tblServiceProviders.Add(enServiceProvider);
                        db.Entry(enServiceProvider).State = EntityState.Added;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enServiceProvider);
                        // Yields a key like "ServiceProvider.AddServiceProvider"; GetType()
                        // reports the runtime type, so a derived class would log its own name.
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
        public bool UpdateServiceProvider(tblServiceProvider enServiceProvider)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // With the entity attached as Modified, SaveChanges updates every mapped
                        // column of the row whose key matches. Incomplete objects therefore
                        // overwrite stored values. A key with no matching row causes an exception,
                        // and the method returns false.
                        db.tblServiceProviders.Attach(enServiceProvider);
                        db.Entry(enServiceProvider).State = EntityState.Modified;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enServiceProvider);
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
        public bool DeleteServiceProvider(tblServiceProvider enServiceProvider)
        {
            ErrorMessage = "";
            using (var db = SocietyDbEntities.Get())
            {
                using (DbContextTransaction transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Only the entity's key determines which row the DELETE removes; a key
                        // with no matching row fails like an update.
                        db.tblServiceProviders.Attach(enServiceProvider);
                        db.Entry(enServiceProvider).State = EntityState.Deleted;
                        db.SaveChanges();
                        transaction.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        string strData = SocietyDbEntities.ToJson(enServiceProvider);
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
        public tblServiceProvider GetData(int iServiceProviderID)
        {
            using(var db = SocietyDbEntities.Get())
            {
                // The lookup is by the ServiceID column; null comes back when no provider has that
                // ID.
                var obj = db.tblServiceProviders.Where(p=>p.ServiceID == iServiceProviderID).FirstOrDefault();
                return obj;
            }
        }
        public List<viewServiceProviderList> GetServiceProviderList(int SocietyID, int ServiceTypeID)
        {
            using (var db = SocietyDbEntities.Get())
            {
                // Both conditions must hold. For example, SocietyID 3 with ServiceTypeID 5 returns
                // only type-5 providers in society 3; a provider of type 5 in society 4 is
                // excluded.
                var obj = db.viewServiceProviderLists.Where(p => p.SocietyID == SocietyID &&
                                                            p.ServiceTypeID == ServiceTypeID);
                // The query runs here, before the context is disposed; an empty list means no
                // provider matched both IDs.
                return obj.ToList();
            }
        }
    }
}
