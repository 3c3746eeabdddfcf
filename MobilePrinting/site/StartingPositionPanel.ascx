<%@ Control Language="C#" Inherits="StartingPositionPanel" %>
<%@ Register TagPrefix="dxe" Namespace="DevExpress.Web.ASPxEditors" Assembly="DevExpress.Web.ASPxEditors.v11.1" %>
<div id="divStartingPosition" runat="server" class="panel">
  <asp:Label ID="lblStartingPosition" runat="server" CssClass="panelTitle" Text="<%# Resources.resource.StartingPositionTitle %>" />
  <div id="divSelectorBackground" runat="server" class="selectorBackground"><asp:Table ID="tblStartingPositionSelector" runat="server" /></div>
  <asp:Label ID="lblStartingPositionPrompt" runat="server" Text="<%# Resources.resource.StartingPositionPrompt %>" />
  <dxe:ASPxSpinEdit ID="startingPositionSpinner" runat="server" Width="60px" MinValue="1" />
</div>
