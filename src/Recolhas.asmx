<%@ WebService Language="C#" CodeBehind="Recolhas.asmx.cs" Class="Integration.WebService.Recolhas" %>
