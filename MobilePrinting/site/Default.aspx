<%@ Page Language="C#" Inherits="FormatSelectionPage" %>
<%@ Register TagPrefix="wps" TagName="DocumentSelectionPanel" Src="~/DocumentSelectionPanel.ascx" %>
<!DOCTYPE html>
<html>
<head>
  <title><%= Resources.resource.FormatPageTitle %></title>
  <link rel="stylesheet" type="text/css" href="stylesheets/site.css" />
</head>
<body>
  <form id="form1" runat="server">
    <div class="header">
      <h1><%= Resources.resource.FormatPageTitle %></h1>
      <span id="adminButton" runat="server" class="adminLink"><a href="Admin.aspx"><%= Resources.resource.Leave_Admin_Link %></a></span>
    </div>
    <div class="subtitle"><%= Resources.resource.FormatPageSubtitle %></div>
    <wps:DocumentSelectionPanel ID="documentSelectionPanel" runat="server" DataEntryURL="LabelingPage.aspx" ErrorURL="Error.aspx" />
    <div class="footer"><asp:Label ID="lblVersion" runat="server" /></div>
  </form>
</body>
</html>
