<%@ Page Language="C#" Inherits="AdminPage" EnableEventValidation="false" %>
<%@ Register TagPrefix="wps" TagName="AdminPanel" Src="~/AdminPanel.ascx" %>
<!DOCTYPE html>
<html>
<head>
  <title><%= Resources.resource.AdminPageTitle %></title>
  <link rel="stylesheet" type="text/css" href="stylesheets/site.css" />
  <script type="text/javascript" src="scripts/admin.js"></script>
</head>
<body>
  <form id="form1" runat="server"><wps:AdminPanel ID="adminPanel" runat="server" LeaveURL="Default.aspx" ErrorURL="Error.aspx" /></form>
</body>
</html>
