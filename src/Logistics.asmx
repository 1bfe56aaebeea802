<%@ WebService Language="C#" CodeBehind="Logistics.asmx.cs" Class="Integration.WebService.Logistics" %>
