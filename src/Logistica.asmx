<%@ WebService Language="C#" CodeBehind="Logistica.asmx.cs" Class="Integration.WebService.Logistica" %>
