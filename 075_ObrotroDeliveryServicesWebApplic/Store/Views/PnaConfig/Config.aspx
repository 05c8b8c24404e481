<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" ContentType="text/xml" %><?xml version="1.0" encoding="UTF-8"?>
<%-- The agent's client configuration that PnaConfigController.Config renders, in its plainest working form:
     one element for each value the controller puts in ViewData; ChangePasswordUrl only when it is set. --%>
<PNAgentConfiguration>
  <StoreBaseUrl><%: ViewData["StoreBaseUrl"] %></StoreBaseUrl>
  <LogonMethod><%: ViewData["LogonMethod"] %></LogonMethod>
  <EnableKerberos><%: ViewData["EnableKerberos"] %></EnableKerberos>
  <ChangePasswordAllowed><%: ViewData["ChangePasswordAllowed"] %></ChangePasswordAllowed>
  <ChangePasswordMethod><%: ViewData["ChangePasswordMethod"] %></ChangePasswordMethod>
<% if (ViewData["ChangePasswordUrl"] != null) { %>  <ChangePasswordUrl><%: ViewData["ChangePasswordUrl"] %></ChangePasswordUrl>
<% } %></PNAgentConfiguration>
