<%@ Control Language="C#" Inherits="PrintOptionsPanel" %>
<asp:Panel ID="_printOptionsControlPanel" runat="server" CssClass="panel">
  <asp:Label ID="Label12" runat="server" CssClass="panelTitle" Text="<%# Resources.resource.PrintOptionsTitle %>" />
  <table>
    <tr id="_printerQueueRow" runat="server"><td><%# Resources.resource.PrinterQueue %></td><td><asp:DropDownList ID="_printerQueueList" runat="server" /></td></tr>
    <tr id="_printerPortRow" runat="server"><td><asp:Label ID="_printerPortLabel" runat="server" Text="<%# Resources.resource.PrinterPort %>" /></td><td><asp:DropDownList ID="_printerPortList" runat="server" /></td></tr>
    <tr><td><asp:Label ID="_newTCPAddressLabel" runat="server" Text="<%# Resources.resource.NewTCPAddress %>" /></td><td><input id="_newTCPAddressInput" runat="server" type="text" /></td></tr>
    <tr><td><asp:Label ID="_newTCPPortLabel" runat="server" Text="<%# Resources.resource.NewTCPPort %>" /></td><td><input id="_newTCPPortInput" runat="server" type="text" /></td></tr>
  </table>
</asp:Panel>
