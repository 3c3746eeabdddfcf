<%@ Page Language="C#" Inherits="PrintPreviewPage" %>
<!DOCTYPE html>
<html>
<head>
  <title>Print Preview</title>
  <link rel="stylesheet" type="text/css" href="stylesheets/site.css" />
</head>
<body>
  <form id="form1" runat="server">
    <h1><%# Resources.resource.PrintPreviewTitle %></h1>
    <div id="divError" runat="server" class="error" visible="false"></div>
    <div id="divPages" runat="server" class="pager">
      <asp:HyperLink ID="hlFirst" runat="server" Text="<%# Resources.resource.FirstPage %>" />
      <asp:HyperLink ID="hlPrevious" runat="server" Text="<%# Resources.resource.PreviousPage %>" />
      <%# Resources.resource.Page %> <asp:Label ID="lblPage" runat="server" /> <%# Resources.resource.OfTotal %> <asp:Label ID="lblPages" runat="server" />
      <asp:HyperLink ID="hlNext" runat="server" Text="<%# Resources.resource.NextPage %>" />
      <asp:HyperLink ID="hlLast" runat="server" Text="<%# Resources.resource.LastPage %>" />
      <div><img id="imgPage" runat="server" alt="" class="previewPage" /></div>
    </div>
  </form>
</body>
</html>
