<%@ Control Language="C#" Inherits="DocumentSelectionPanel" %>
<div class="formatSelection">
  <asp:Label ID="lblDemoMode" runat="server" CssClass="demoMode"><%= Resources.resource.DemoMode %></asp:Label>
  <div class="search">
    <asp:TextBox ID="txtSearch" runat="server" CssClass="InputBox" />
    <input type="submit" value="<%= Resources.resource.SearchButton %>" />
    <asp:HyperLink ID="hlUnFilter" runat="server"><%= Resources.resource.ViewAll %></asp:HyperLink>
  </div>
  <div id="divCount" runat="server" class="count">
    <%= Resources.resource.Formats %> <asp:Label ID="lblStartNum" runat="server" /> - <asp:Label ID="lblEndNum" runat="server" />
    <%= Resources.resource.OfTotal %> <asp:Label ID="lblTotal" runat="server" />
  </div>
  <div id="divPageNumsTop" runat="server" class="pager"><asp:PlaceHolder ID="plcPageNumsTop" runat="server" /></div>
  <asp:Panel ID="previewPanel" runat="server" CssClass="previews">
    <table id="tblPreviews" runat="server"></table>
  </asp:Panel>
  <div class="pager"><asp:PlaceHolder ID="plcPageNums" runat="server" /></div>
</div>
