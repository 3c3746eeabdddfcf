<%@ Control Language="C#" Inherits="Seagull.BarTender.PrintServer.Dialogs.MobilePrinting.NamedDataSourcesPanel" %>
<div id="divSubStrings" runat="server" class="panel">
  <asp:Label ID="Label1" runat="server" CssClass="panelTitle" Text="<%# Resources.resource.NamedSubstringsTitle %>" />
  <table id="tblSubStrings" runat="server"></table>
</div>
