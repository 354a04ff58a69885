<%@ Application Codebehind="Global.asax.cs" Inherits="SelraVia.MvcApplication" Language="C#" %>
