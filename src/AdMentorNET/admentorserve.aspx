<%@ Page language="c#" Codebehind="admentorserve.aspx.cs" AutoEventWireup="false" Inherits="AdMentorNET.admentorserve" %>
