/*
 * Writes exception details to the tblErrorLogs table, each time through a new context from
 * SocietyDbEntities.Get(). The static AddErrorLog builds the record from an exception. It joins
 * the inner exception message and any entity validation errors into strInnerError, and keeps
 * ex.Message in the shared static LastErrorMessage. TAddErrorLog saves a record the caller has
 * already filled in. Both methods catch and ignore any exception raised while building or saving
 * the record, but an exception from opening the context is not caught.
 */
using System;
using SocietyManagement.EN;
namespace SocietyManagementApi.BL
{
    public class ErrorLog
    {
        /// <summary>
        /// Static, so one value is shared by every caller and thread. Each AddErrorLog call resets
        /// it to empty and sets it to ex.Message only after the record fields are assigned, so it
        /// stays empty if ex is null.
        /// </summary>
        public static string LastErrorMessage = "";
        public void TAddErrorLog(tblErrorLog objErrorLog)
        {
            using (var db = SocietyDbEntities.Get())
            {
                try
                {
                    db.tblErrorLogs.Add(objErrorLog);
                    db.Entry(objErrorLog).State = System.Data.Entity.EntityState.Added;
                    db.SaveChanges();
                    return;
                }
                catch (Exception)
                {
                    return;
                }

            }

        }

        public static void AddErrorLog(string strMethodName, Exception ex, string strResponse = null, string strValues = null)
        {
            using (var db = SocietyDbEntities.Get())
            {
                // The reset comes before the try block, so a failure early in the try leaves no
                // message from an earlier call behind.
                LastErrorMessage = "";
                try
                {
                    string strError = ex.ToString();

                    tblErrorLog objErrorLog = new tblErrorLog();

                    objErrorLog.strError = strError;
                    objErrorLog.strFunction = strMethodName;
                    objErrorLog.strResponse = strResponse;


                    LastErrorMessage = ex.Message;

                    string strDBError = "";
                    if (ex.InnerException != null)
                    {
                        // The text starts with two line breaks even when it holds only the inner
                        // message. For example, an inner message "Timeout" gives "\r\n\r\nTimeout"
                        // on Windows.
                        strDBError = strDBError + Environment.NewLine + Environment.NewLine + ex.InnerException.Message;
                    }

                    var dbEx = ex as System.Data.Entity.Validation.DbEntityValidationException;

                    if (dbEx != null)
                    {
                        foreach (var validationErrors in dbEx.EntityValidationErrors)
                        {
                            // Puts a blank line between blocks, so each entity's errors start a
                            // new paragraph after the inner message or the previous entity.
                            if (!String.IsNullOrEmpty(strDBError))
                            {
                                strDBError += Environment.NewLine + Environment.NewLine;
                            }
                            // Each failing entity gets one header line naming its CLR type and EF
                            // state, then one "- Property" line per error. For example, two errors
                            // on tblUser give three lines.
                            strDBError += string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                                        validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State);

                            foreach (var validationError in validationErrors.ValidationErrors)
                            {
                                strDBError += Environment.NewLine + string.Format("- Property: \"{0}\", Error: \"{1}\"",
                                                                              validationError.PropertyName, validationError.ErrorMessage);
                            }
                        }
                    }
                    objErrorLog.strInnerError = strDBError;

                    // Local server time, not UTC.
                    objErrorLog.ErrorDateTime = DateTime.Now;
                    db.tblErrorLogs.Add(objErrorLog);
                    db.Entry(objErrorLog).State = System.Data.Entity.EntityState.Added;
                    db.SaveChanges();
                    return;
                }
                catch (Exception)
                {
                    return;
                }

            }
        }
    }
}
