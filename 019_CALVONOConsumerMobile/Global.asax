<%@ Application Codebehind="src/Global.asax.cs" Inherits="CALVONO.Consumer.Mobile.MvcApplication" Language="C#" %>
