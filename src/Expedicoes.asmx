<%@ WebService Language="C#" CodeBehind="Expedicoes.asmx.cs" Class="Integration.WebService.Expedicoes" %>
