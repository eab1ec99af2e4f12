/*
 * Entity Framework 6 context for the society database: every listed row class is exposed as a
 * DbSet for LINQ queries and SaveChanges. The three constructors differ only in where the
 * connection string comes from. The model is not built from the classes by convention, so the
 * connection must carry mapping metadata. ToJson touches no context state.
 */
using Newtonsoft.Json;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace SocietyManagement.EN
{
    public partial class SocietyDbEntities : DbContext
    {
        /// <summary>
        /// Accepts either a full connection string or a "name=..." reference to one in the
        /// configuration file, as DbContext allows.
        /// </summary>
        public SocietyDbEntities(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// ToString is called on the argument, so a null argument throws before DbContext sees
        /// anything.
        /// </summary>
        public SocietyDbEntities(object connectionString) : base(connectionString.ToString())
        {

        }
        /// <summary>
        /// Uses Json.NET default settings; any serialization exception, such as a reference loop,
        /// is swallowed and an empty string returned.
        /// </summary>
        public static string ToJson(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj);
            }
            catch { }
            return "";
        }
        /// <summary>
        /// Looks up the connection string named SocietyDbEntities in the application configuration.
        /// </summary>
        public SocietyDbEntities()
            : base("name=SocietyDbEntities")
        {

        }

        /// <summary>
        /// Runs only if no model metadata came with the connection; throwing stops EF from
        /// inferring a Code First model.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<tblApartment> tblApartments { get; set; }
        public virtual DbSet<tblFlatHolder> tblFlatHolders { get; set; }
        public virtual DbSet<tblFlatMember> tblFlatMembers { get; set; }
        public virtual DbSet<tblPasswordResetRequest> tblPasswordResetRequests { get; set; }
        public virtual DbSet<tblSociety> tblSocieties { get; set; }
        public virtual DbSet<tblUser> tblUsers { get; set; }
        public virtual DbSet<tblVehicle> tblVehicles { get; set; }
        public virtual DbSet<tblVehicleBrand> tblVehicleBrands { get; set; }
        public virtual DbSet<tblVehicleModel> tblVehicleModels { get; set; }
        public virtual DbSet<tblServiceProvider> tblServiceProviders { get; set; }
        public virtual DbSet<tblVisitor> tblVisitors { get; set; }
        public virtual DbSet<tblErrorLog> tblErrorLogs { get; set; }
        public virtual DbSet<viewApartmentList> viewApartmentLists { get; set; }
        public virtual DbSet<viewFlatHolderList> viewFlatHolderLists { get; set; }
        public virtual DbSet<tblDoctorBranch> tblDoctorBranches { get; set; }
        public virtual DbSet<tblHospital> tblHospitals { get; set; }
        public virtual DbSet<tblServiceType> tblServiceTypes { get; set; }
        public virtual DbSet<viewServiceProviderList> viewServiceProviderLists { get; set; }
        public virtual DbSet<viewHospitalList> viewHospitalLists { get; set; }
        public virtual DbSet<tblBloodGroup> tblBloodGroups { get; set; }
        public virtual DbSet<viewBloodDonorList> viewBloodDonorLists { get; set; }
        public virtual DbSet<tblSecurityGuard> tblSecurityGuards { get; set; }
        public virtual DbSet<viewSecurityGuardList> viewSecurityGuardLists { get; set; }
        public virtual DbSet<viewVehicleList> viewVehicleLists { get; set; }
    }
}
