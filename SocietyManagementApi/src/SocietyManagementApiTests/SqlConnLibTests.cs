/*
 * Exercises SqlConnLib's GenSql on the configured database, plus its helpers for consultants,
 * templates, files, strings and mail. Each test makes unique names with Seed.Unique, so rows from
 * other runs do not disturb its counts. A statement that works must return true or data. One that
 * fails must return false or null and fill strLastError; ExecuteNonQuery failures are also logged
 * to tblErrorLog. The pool test runs each overload's failure on a one-connection pool to show the
 * connection is given back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using SocietyManagementApi;
using SqlConnLib;
using Xunit;
using SocietyDbEntities = SocietyManagementApi.BL.SocietyDbEntities;

namespace SocietyManagementApiTests
{
    /// <summary>
    /// SqlConnLib's public calls against the SQL Server and SMTP stand-ins.
    /// </summary>
    public class SqlConnLibTests
    {
        /// <summary>
        /// Ext.SetConnectionString runs first, so the GenSql is obtained only after the connection
        /// string is set.
        /// </summary>
        static GenSql Sql()
        {
            Ext.SetConnectionString();
            return SocietyDbEntities.GetGenSql();
        }

        /// <summary>
        /// Public fields named as the table's columns, for GenDb.RowToObject to fill from a
        /// DataRow.
        /// </summary>
        public class ServiceTypeRow
        {
            public int ServiceTypeID;
            public string ServiceTypeDescription;
        }

        [Fact]
        public void GenSql_writes_reads_and_deletes_rows_with_sql()
        {
            var sql = Sql();
            var name = Seed.Unique("Carpenter");
            // The name is a letter prefix plus hex digits, so it can sit inside single quotes in
            // the concatenated SQL.
            var where = "ServiceTypeDescription = '" + name + "'";
            string message;

            Assert.True(sql.ExecuteNonQuery("insert into tblServiceType (ServiceTypeDescription) values ('" + name + "')"));
            Assert.True(sql.TRowExists("tblServiceType", where, out message));
            // ExecuteScaler's result is compared with the int 1, so the count must come back boxed
            // as an int.
            Assert.Equal(1, sql.ExecuteScaler("select count(*) from tblServiceType where " + where));
            Assert.Equal(name, sql.GetAllData("select * from tblServiceType where " + where).Tables[0].Rows[0]["ServiceTypeDescription"]);
            Assert.Single(sql.GetAllData("tblServiceType", where).Tables[0].Rows.Cast<DataRow>());
            // Overload with a column list: only ServiceTypeID is selected, giving one column.
            Assert.Single(sql.GetAllData("ServiceTypeID", "tblServiceType", where).Tables[0].Columns.Cast<DataColumn>());
            Assert.Single(sql.GetDataTable("tblServiceType", where).Rows.Cast<DataRow>());
            Assert.Equal(name, new GenDb().RowToObject<ServiceTypeRow>(sql.GetDataTable("tblServiceType", where).Rows[0]).ServiceTypeDescription);
            Assert.Single(sql.GetDataTable("select * from tblServiceType where " + where).Rows.Cast<DataRow>());
            var row = sql.GetDataTable("ServiceTypeID, ServiceTypeDescription", "tblServiceType", where).Rows[0];
            Assert.Equal(name, new GenDb().RowToObject<ServiceTypeRow>(row).ServiceTypeDescription);
            // A parameterized command through ExecuteQuery must find the same ID as the
            // column-list query.
            var command = new SqlCommand("select ServiceTypeID from tblServiceType where ServiceTypeDescription = @name");
            command.Parameters.AddWithValue("@name", name);
            Assert.Equal(row["ServiceTypeID"], sql.ExecuteQuery(command).Rows[0][0]);

            // TDelete removes the row, and TRowExists then reports it gone.
            Assert.True(sql.TDelete("tblServiceType", where, out message));
            Assert.False(sql.TRowExists("tblServiceType", where, out message));
        }

        [Fact]
        public void GenSql_reports_a_failing_statement_and_logs_it_to_tblErrorLog()
        {
            var sql = Sql();
            var table = Seed.Unique("tblMissing");

            // Deleting from a table that does not exist must return false and put the server's
            // message, naming the table, in strLastError. It must also log the message under
            // "GenSql.ExecuteNonQuery".
            Assert.False(sql.ExecuteNonQuery("delete from " + table));
            Assert.Contains(table, sql.strLastError);
            using (var db = SocietyDbEntities.Get())
            {
                Assert.Contains(db.tblErrorLogs.Where(p => p.strFunction == "GenSql.ExecuteNonQuery").Select(p => p.strError).ToList(), e => e.Contains(table));
            }
        }

        [Fact]
        public void GenSql_stored_procedure_calls_report_the_servers_error()
        {
            var sql = Sql();

            // For a procedure that does not exist, ExecuteNonQuery returns false and
            // GetAllDataStoredProcedure returns null, each with the server's not-found message.
            Assert.False(sql.ExecuteNonQuery("uspMissing", new SqlParameter[0]));
            Assert.Contains("Could not find stored procedure", sql.strLastError);
            Assert.Null(sql.GetAllDataStoredProcedure("uspMissing", new List<SqlParameter>()));
            Assert.Contains("Could not find stored procedure", sql.strLastError);
        }

        [Fact]
        public void GenSql_gives_its_connection_back_when_a_statement_fails()
        {
            // Max Pool Size=1 leaves one pooled connection and Connect Timeout=2 bounds the wait
            // for it. If a failing call kept its connection open, the next call would time out
            // instead of reporting its own statement's error.
            var sql = new GenSql(System.Configuration.ConfigurationManager.ConnectionStrings["SocMgmtConnString"].ConnectionString + ";Max Pool Size=1;Connect Timeout=2");
            var table = Seed.Unique("tblMissing");
            int total;

            Assert.False(sql.ExecuteNonQuery("delete from " + table));
            Assert.Contains(table, sql.strLastError);
            Assert.False(sql.ExecuteNonQuery("uspMissing", new SqlParameter[0]));
            Assert.Contains("Could not find stored procedure", sql.strLastError);
            Assert.Null(sql.GetAllData("select * from " + table));
            Assert.Contains(table, sql.strLastError);
            Assert.Null(sql.GetAllDataStoredProcedure("uspMissing", new List<SqlParameter>()));
            Assert.Contains("Could not find stored procedure", sql.strLastError);
            Assert.Null(sql.GetAllDataStoredProcedure("uspMissing", new List<SqlParameter>(), "@TotalCount", out total));
            Assert.Contains("Could not find stored procedure", sql.strLastError);
            // Only strLastError is checked for this overload.
            sql.GetAllDataStoredProcedure("uspMissing", new SqlParameter[0], out total);
            Assert.Contains("Could not find stored procedure", sql.strLastError);
            Assert.Null(sql.GetDataTable("select * from " + table));
            Assert.Null(sql.ExecuteQuery(new SqlCommand("select * from " + table)));
            Assert.Contains(table, sql.strLastError);
            // A good query last shows the single connection is still free.
            Assert.NotNull(sql.GetDataTable("select * from tblServiceType"));
        }

        [Fact]
        public void Consultants_gives_a_page_of_a_citys_consultants_in_an_industry_and_their_count()
        {
            var sql = new GenSql();
            // A random city ID of 100000 or more keeps rows from earlier runs out of this city's
            // counts.
            var city = new Random().Next(100000, int.MaxValue);
            for (var i = 0; i < 12; i++)
            {
                Assert.True(sql.ExecuteNonQuery("insert into ConsultantsInfo (iCityId) values (" + city + ")"));
            }
            // iCompanyInfoId is generated on insert and read back for this city's 12 rows.
            var companies = sql.GetDataTable("iCompanyInfoId", "ConsultantsInfo", "iCityId = " + city).Rows.Cast<DataRow>().Select(r => r[0]).ToList();
            // Only 11 of the 12 get industry 7, so a count of 11 shows the industry filter at
            // work.
            foreach (var company in companies.Take(11))
            {
                Assert.True(sql.ExecuteNonQuery("insert into ConsultantsIndustry (iCompanyInfoId, iIndustryId) values (" + company + ", 7)"));
            }

            // Page 1 for industry 7 with the count requested: the first table must hold a full
            // page of iPageSize rows and the second the total of 11. With false, only one table
            // comes back.
            var result = Consultants.DataTableConsultants(city, 7, 1, true);
            Assert.Equal(Consultants.iPageSize, result.Tables[0].Rows.Count);
            Assert.Equal(11, result.Tables[1].Rows[0][0]);
            Assert.Single(Consultants.DataTableConsultants(city, 0, 2, false).Tables);
        }

        [Fact]
        public void CTemplate_fills_the_templates_keys_with_values()
        {
            // The template names its keys by the enum members' names, and SetKeyPariValue replaces
            // each with its paired value.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "Dear enumName, we will call enumContactNo.");
            var values = new List<KeyValuePair<EnumKeyTemplate, string>>
            {
                new KeyValuePair<EnumKeyTemplate, string>(EnumKeyTemplate.enumName, "Asha"),
                new KeyValuePair<EnumKeyTemplate, string>(EnumKeyTemplate.enumContactNo, "98250"),
            };

            Assert.Equal("Dear Asha, we will call 98250.", CTemplate.SetKeyPariValue(path, values));
        }

        [Fact]
        public void CFile_and_CStr_do_what_they_say()
        {
            var folder = Path.Combine(Path.GetTempPath(), Seed.Unique("dir"));
            Assert.True(CFile.TMakeDir(folder));
            Assert.True(Directory.Exists(folder));
            var file = Path.Combine(folder, "a.txt");
            Assert.False(CFile.TFileExists(file));
            File.WriteAllText(file, "text");
            Assert.True(CFile.TFileExists(file));
            Assert.Equal("text", CFile.StrReadFile(file));

            // StrReplaceSQuote doubles each single quote, and null becomes the empty string.
            Assert.Equal("O''Neil", "O'Neil".StrReplaceSQuote());
            Assert.Equal("", ((string)null).StrReplaceSQuote());
        }

        // The mail as the SMTP stand-in kept it, found by its subject.
        static string StoredMail(string subject)
        {
            // Single fails if no stored file, or more than one, contains the subject header; the
            // unique subject keeps it to one.
            return Directory.GetFiles(Environment.GetEnvironmentVariable("SMTP_MAIL_DIR"), "*.eml").Select(File.ReadAllText).Single(m => m.Contains("Subject: " + subject));
        }

        [Fact]
        public void GenMail_sends_both_forms_through_smtp()
        {
            string error;
            var subject = Seed.Unique("Meeting");
            Assert.True(GenMail.TSendMail("sender@mail.example", new[] { "a@mail.example", "b@mail.example" }, new[] { "c@mail.example" }, new[] { "d@mail.example" }, subject, "Sunday at ten", false, out error), error);
            var mail = StoredMail(subject);
            Assert.Contains("From: sender@mail.example", mail);
            Assert.Contains("To: a@mail.example, b@mail.example", mail);
            Assert.Contains("Cc: c@mail.example", mail);
            Assert.Contains("<d@mail.example>", mail);
            Assert.Contains("Sunday at ten", mail);

            subject = Seed.Unique("Notice");
            // String overload with an empty Bcc and the HTML flag set, so the stored mail must
            // carry text/html with the markup as written.
            Assert.True(GenMail.TSendMail("a@mail.example", "c@mail.example", "", subject, "<b>Water cut</b>", true, out error), error);
            mail = StoredMail(subject);
            Assert.Contains("To: a@mail.example", mail);
            Assert.Contains("Cc: c@mail.example", mail);
            Assert.Contains("text/html", mail);
            Assert.Contains("<b>Water cut</b>", mail);
        }
    }
}
