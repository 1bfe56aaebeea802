<%@ WebService Language="C#" CodeBehind="SysaBex.asmx.cs" Class="Integration.WebService.SysaBex" %>
