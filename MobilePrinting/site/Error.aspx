<%@ Page Language="C#" Inherits="ErrorPage" %>
<!DOCTYPE html>
<html>
<head>
  <title><%= Resources.resource.ErrorPageTitle %></title>
  <link rel="stylesheet" type="text/css" href="stylesheets/site.css" />
</head>
<body>
  <form id="form1" runat="server">
    <h1><%= Resources.resource.ErrorPageTitle %></h1>
    <div class="error"><asp:Literal ID="litError" runat="server" /></div>
    <p id="pLinks" runat="server">
      <a href="Default.aspx"><%= Resources.resource.TryAgain %></a> |
      <a href="Default.aspx?page=1&amp;search="><%= Resources.resource.BackToStart %></a>
    </p>
  </form>
</body>
</html>
