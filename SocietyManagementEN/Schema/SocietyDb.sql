CREATE TABLE [dbo].[tblApartment] (
    [ApartmentID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ApartmentName] nvarchar(max) NULL,
    [SocietyID] int NOT NULL,
    [ContactPersonID1] int NOT NULL,
    [ContactPersonID2] int NOT NULL,
    [eApartmentName] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblFlatHolder] (
    [FlatHolderID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ApartmentID] int NOT NULL,
    [FlatNo] nvarchar(max) NULL,
    [FlatHolderName] nvarchar(max) NULL,
    [eFlatHolderName] nvarchar(max) NULL,
    [NativeAddress] nvarchar(max) NULL,
    [OfficeAddress] nvarchar(max) NULL,
    [NoOfMember] int NOT NULL,
    [MobileNo] nvarchar(max) NULL,
    [Email] nvarchar(max) NULL,
    [TenantName] nvarchar(max) NULL,
    [eTenantName] nvarchar(max) NULL,
    [TenantContact] nvarchar(max) NULL,
    [NoOfChild] int NOT NULL
)
GO

CREATE TABLE [dbo].[tblFlatMember] (
    [FlatMemberID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FlatHolderID] int NOT NULL,
    [FlatMemberName] nvarchar(max) NULL,
    [eFlatMemberName] nvarchar(max) NULL,
    [BloodGroup] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblPasswordResetRequest] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RequestId] nvarchar(max) NULL,
    [UserId] int NOT NULL,
    [Timestamp] datetime NOT NULL
)
GO

CREATE TABLE [dbo].[tblSociety] (
    [SocietyID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SocietyName] nvarchar(max) NULL,
    [Address1] nvarchar(max) NULL,
    [Address2] nvarchar(max) NULL,
    [Address3] nvarchar(max) NULL,
    [CityID] int NOT NULL,
    [StateID] int NOT NULL,
    [Pin] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblUser] (
    [UserID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserName] nvarchar(max) NULL,
    [Password] nvarchar(max) NULL,
    [FlatHolderID] int NOT NULL,
    [IsAdmin] bit NOT NULL,
    [Email] nvarchar(max) NULL,
    [strMac] nvarchar(max) NULL,
    [RoleID] int NOT NULL
)
GO

CREATE TABLE [dbo].[tblVehicle] (
    [VehicleID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [FlatHolderID] int NOT NULL,
    [BrandID] int NOT NULL,
    [VehicleTypeID] int NOT NULL,
    [VehicleNo] nvarchar(max) NULL,
    [PassingYear] nvarchar(max) NULL,
    [VehicleMobile] nvarchar(max) NULL,
    [VehicleContact] nvarchar(max) NULL,
    [VehicleDescription] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblVehicleBrand] (
    [VehicleBrandID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VehicleBrand] nvarchar(max) NULL,
    [eVehicleBrand] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblVehicleModel] (
    [VehicleModelID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VehicleModel] nvarchar(max) NULL,
    [VehcileBrandID] int NOT NULL
)
GO

CREATE TABLE [dbo].[tblServiceProvider] (
    [ServiceID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SocietyID] int NOT NULL,
    [ServiceTypeID] int NOT NULL,
    [ProviderName] nvarchar(max) NULL,
    [ProviderContactName] nvarchar(max) NULL,
    [ProviderOfficeNo] nvarchar(max) NULL,
    [ProviderMobile] nvarchar(max) NULL,
    [IsEmergency] bit NOT NULL,
    [ServiceDescription] nvarchar(max) NULL,
    [eServiceDescription] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblVisitor] (
    [VisitorID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SocietyID] int NOT NULL,
    [ApartmentID] int NOT NULL,
    [FlatHolderID] int NOT NULL,
    [VisitorName] nvarchar(max) NULL,
    [VisitorMobile] nvarchar(max) NULL,
    [VisitorAddress] nvarchar(max) NULL,
    [VisitReason] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblErrorLog] (
    [iErrorId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ErrorDateTime] datetime NULL,
    [strFunction] nvarchar(max) NULL,
    [strError] nvarchar(max) NULL,
    [strInnerError] nvarchar(max) NULL,
    [strResponse] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblDoctorBranch] (
    [DoctorBranchID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [BranchDescription] nvarchar(max) NULL,
    [eBranchDescription] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblHospital] (
    [HospitalID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DoctorBranchID] int NOT NULL,
    [HospitalName] nvarchar(max) NULL,
    [eHospitalName] nvarchar(max) NULL,
    [DoctorName] nvarchar(max) NULL,
    [eDoctorName] nvarchar(max) NULL,
    [DoctorDegree] nvarchar(max) NULL,
    [HospitalAddress] nvarchar(max) NULL,
    [HospitalCity] nvarchar(max) NULL,
    [HospitalPIN] nvarchar(max) NULL,
    [HospitalPhone] nvarchar(max) NULL,
    [HospitalMobile] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblServiceType] (
    [ServiceTypeID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ServiceTypeDescription] nvarchar(max) NULL,
    [eServiceTypeDescription] nvarchar(max) NULL
)
GO

CREATE TABLE [dbo].[tblBloodGroup] (
    [BloodDonorID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SocietyID] int NOT NULL,
    [ApartmentID] int NOT NULL,
    [FlatMemberID] int NOT NULL,
    [BloodDonorName] nvarchar(max) NULL,
    [BloodDonorMobile] nvarchar(max) NULL,
    [BloodGroup] nvarchar(max) NULL,
    [FlatHolderID] int NOT NULL,
    [LastBloodDonationDate] datetime NULL
)
GO

CREATE TABLE [dbo].[tblSecurityGuard] (
    [SecurityGuardID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ApartmentID] int NOT NULL,
    [SecurityGuardName] nvarchar(max) NULL,
    [eSecurityGuardName] nvarchar(max) NULL,
    [MobileNo] nvarchar(max) NULL,
    [RefPersonName] nvarchar(max) NULL,
    [RefPersonMobile] nvarchar(max) NULL,
    [SecurityGuardAddress] nvarchar(max) NULL,
    [SecurityGuardWifeName] nvarchar(max) NULL,
    [eSecurityGuardWifeName] nvarchar(max) NULL,
    [SecurityGuardJoinDate] datetime NULL,
    [SecurityGuardResignDate] datetime NULL,
    [IsActive] bit NOT NULL
)
GO

CREATE TABLE [dbo].[ConsultantsInfo] (
    [iCompanyInfoId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [iCityId] int NULL
)
GO

CREATE TABLE [dbo].[ConsultantsIndustry] (
    [iCompanyInfoId] int NOT NULL,
    [iIndustryId] int NOT NULL
)
GO

CREATE VIEW [dbo].[viewApartmentList] AS
SELECT a.SocietyID, a.ApartmentID, a.ApartmentName, a.eApartmentName,
       c1.FlatHolderName AS FlatMemberName, c1.eFlatHolderName AS eFlatMemberName,
       c1.FlatNo AS FlatNo1, c2.FlatNo AS FlatNo2, c1.MobileNo AS MobileNo1, c2.MobileNo AS MobileNo2
FROM [dbo].[tblApartment] a
LEFT JOIN [dbo].[tblFlatHolder] c1 ON c1.FlatHolderID = a.ContactPersonID1
LEFT JOIN [dbo].[tblFlatHolder] c2 ON c2.FlatHolderID = a.ContactPersonID2
GO

CREATE VIEW [dbo].[viewFlatHolderList] AS
SELECT f.FlatHolderID, f.ApartmentID, f.FlatNo, f.FlatHolderName, f.eFlatHolderName,
       f.NativeAddress, f.OfficeAddress, f.NoOfMember, f.NoOfChild, f.MobileNo, f.Email,
       f.TenantName, f.eTenantName, f.TenantContact
FROM [dbo].[tblFlatHolder] f
GO

CREATE VIEW [dbo].[viewVehicleList] AS
SELECT v.VehicleID, v.FlatHolderID, v.BrandID, v.VehicleTypeID, v.VehicleNo, v.PassingYear,
       f.FlatHolderName, f.FlatNo, f.eFlatHolderName, f.MobileNo, f.TenantName, f.TenantContact,
       s.SocietyName, a.ApartmentName, a.ContactPersonID1, a.ContactPersonID2, a.eApartmentName,
       b.VehicleBrand, b.eVehicleBrand, a.ApartmentID,
       g.SecurityGuardName, g.MobileNo AS SecurityMobileNo,
       v.VehicleContact, v.VehicleDescription, v.VehicleMobile
FROM [dbo].[tblVehicle] v
INNER JOIN [dbo].[tblFlatHolder] f ON f.FlatHolderID = v.FlatHolderID
INNER JOIN [dbo].[tblApartment] a ON a.ApartmentID = f.ApartmentID
LEFT JOIN [dbo].[tblSociety] s ON s.SocietyID = a.SocietyID
LEFT JOIN [dbo].[tblVehicleBrand] b ON b.VehicleBrandID = v.BrandID
LEFT JOIN [dbo].[tblSecurityGuard] g ON g.SecurityGuardID =
    (SELECT MIN(g2.SecurityGuardID) FROM [dbo].[tblSecurityGuard] g2
     WHERE g2.ApartmentID = a.ApartmentID AND g2.IsActive = 1)
GO

CREATE VIEW [dbo].[viewHospitalList] AS
SELECT h.HospitalID, h.DoctorBranchID, h.HospitalName, h.eHospitalName, h.DoctorName, h.eDoctorName,
       h.DoctorDegree, h.HospitalAddress, h.HospitalCity, h.HospitalPIN, h.HospitalPhone, h.HospitalMobile,
       d.BranchDescription, d.eBranchDescription
FROM [dbo].[tblHospital] h
LEFT JOIN [dbo].[tblDoctorBranch] d ON d.DoctorBranchID = h.DoctorBranchID
GO

CREATE VIEW [dbo].[viewServiceProviderList] AS
SELECT p.ServiceID, p.SocietyID, p.ServiceTypeID, p.ProviderName, p.ProviderContactName,
       p.ProviderOfficeNo, p.ProviderMobile, p.IsEmergency,
       t.ServiceTypeDescription, t.eServiceTypeDescription,
       p.ServiceDescription, p.eServiceDescription
FROM [dbo].[tblServiceProvider] p
LEFT JOIN [dbo].[tblServiceType] t ON t.ServiceTypeID = p.ServiceTypeID
GO

CREATE VIEW [dbo].[viewBloodDonorList] AS
SELECT d.BloodDonorID, d.SocietyID, d.ApartmentID, d.FlatHolderID, d.FlatMemberID,
       d.BloodDonorName, d.BloodDonorMobile, d.BloodGroup,
       a.ApartmentName, a.eApartmentName, f.FlatHolderName, f.eFlatHolderName,
       m.FlatMemberName, m.eFlatMemberName, d.LastBloodDonationDate
FROM [dbo].[tblBloodGroup] d
LEFT JOIN [dbo].[tblApartment] a ON a.ApartmentID = d.ApartmentID
LEFT JOIN [dbo].[tblFlatHolder] f ON f.FlatHolderID = d.FlatHolderID
LEFT JOIN [dbo].[tblFlatMember] m ON m.FlatMemberID = d.FlatMemberID
GO

CREATE VIEW [dbo].[viewSecurityGuardList] AS
SELECT g.SecurityGuardID, g.ApartmentID, g.SecurityGuardName, g.eSecurityGuardName, g.MobileNo,
       g.RefPersonName, g.RefPersonMobile, g.SecurityGuardAddress,
       g.SecurityGuardWifeName, g.eSecurityGuardWifeName,
       g.SecurityGuardJoinDate, g.SecurityGuardResignDate, g.IsActive,
       s.SocietyID, a.ApartmentName, a.eApartmentName
FROM [dbo].[tblSecurityGuard] g
LEFT JOIN [dbo].[tblApartment] a ON a.ApartmentID = g.ApartmentID
LEFT JOIN [dbo].[tblSociety] s ON s.SocietyID = a.SocietyID
GO
