<%@ Application Language="C#" Inherits="ZallaLio.Web.Global" %>
