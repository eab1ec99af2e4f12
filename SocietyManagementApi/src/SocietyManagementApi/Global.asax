<%@ Application Inherits="SocietyManagementApi.WebApiApplication" Language="C#" %>
