<%@ Application Codebehind="Global.asax.cs" Inherits="Integration.WebService.Global" Language="C#" %>
