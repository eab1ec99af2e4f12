/*
 * Builds a consultant listing query from optional city and industry filters, sends it through
 * GenSql.GetAllData, and returns its DataSet, which is null when the query fails.
 */
using System;
using System.Data;
using System.Linq;

namespace SqlConnLib
{
    public class Consultants
    {
        //***  settings start ***
        public static int iPageSize = 10;
        //***  settings end ***

        public static DataSet DataTableConsultants(int iCityId, int iIndustry, int iPageNo, bool tGetConsultantsCount)
        {
            // Starting from 1=1 lets each optional filter be appended with a leading "and"; an id
            // of 0 means no filter.
            var strWhere = "1=1";
            if (iCityId != 0)
            {
                strWhere = string.Format("{0} and iCityId = {1}", strWhere, iCityId);
            }

            if (iIndustry != 0)
            {
                strWhere = string.Format("{0} and iCompanyInfoId in (select iCompanyInfoId from ConsultantsIndustry where iIndustryId =  {1})", strWhere, iIndustry);
            }
            

            // TOP grows with the page number, e.g. page 3 with iPageSize 10 fetches the first 30
            // rows, so every earlier page comes back too.
            String strQuery = string.Format("select top {1} * from ConsultantsInfo where {0}",  strWhere,(iPageSize*iPageNo));

            if (tGetConsultantsCount)
            {
                // The listing query goes first, so Tables[0] holds the rows and Tables[1] the
                // total count.
                strQuery = string.Format("{1};select count(*) from ConsultantsInfo where {0}",  strWhere,strQuery);
            }
           


            var odb  = new GenSql();
            var oDataSet = odb.GetAllData(strQuery);


            return oDataSet;
        }

    }
}
