/*
 * Holds the body of the filter's 401 replies: a success flag and message text.
 */
namespace SocietyManagementApi.Models
{
    using System.Web;

    public class SocServiceResponse
    {
        public bool success;
        public string message;
    }
}
