/*
 * Names four templates: name, email, contact number and query.
 */
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Security.Cryptography;

namespace SqlConnLib
{
    public enum EnumKeyTemplate
    {
        enumName,
        enumEmail,
        enumContactNo,
        enumQuery
    }
}
