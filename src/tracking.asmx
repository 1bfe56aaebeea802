<%@ WebService Language="C#" CodeBehind="tracking.asmx.cs" Class="Integration.WebService.tracking" %>
