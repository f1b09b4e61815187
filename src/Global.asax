<%@ Application Inherits="RegistrationSystem.Global" Language="C#" %>
