<%@ Page Language="C#" Inherits="LabelingPage" EnableEventValidation="false" %>
<%@ Register TagPrefix="wps" TagName="PromptPanel" Src="~/PromptPanel.ascx" %>
<%@ Register TagPrefix="wps" TagName="NamedDataSourcesPanel" Src="~/NamedDataSourcesPanel.ascx" %>
<%@ Register TagPrefix="wps" TagName="QueryPromptsPanel" Src="~/QueryPromptsPanel.ascx" %>
<%@ Register TagPrefix="wps" TagName="StartingPositionPanel" Src="~/StartingPositionPanel.ascx" %>
<%@ Register TagPrefix="wps" TagName="PrintOptionsPanel" Src="~/PrintOptionsPanel.ascx" %>
<%@ Register TagPrefix="wps" TagName="PreviewPanel" Src="~/PreviewPanel.ascx" %>
<!DOCTYPE html>
<html>
<head>
  <title>Print Label</title>
  <link rel="stylesheet" type="text/css" href="stylesheets/site.css" />
  <script type="text/javascript" src="scripts/labeling.js"></script>
</head>
<body>
  <form id="form1" runat="server">
    <asp:HiddenField ID="hfFormatGuid" runat="server" />
    <div class="header"><h1><%# Resources.resource.DataEntryPageTitle %> <span id="formatName" runat="server"></span></h1></div>
    <div id="divError" runat="server" class="error" visible="false" enableviewstate="false"></div>
    <div id="divInfo" runat="server" class="info" visible="false" enableviewstate="false"></div>
    <table><tr><td style="vertical-align:top">
      <wps:PromptPanel ID="promptPanel" runat="server" ErrorURL="Error.aspx" />
      <wps:NamedDataSourcesPanel ID="namedDataSourcesPanel" runat="server" />
      <wps:QueryPromptsPanel ID="queryPromptsPanel" runat="server" ErrorURL="Error.aspx" />
      <wps:StartingPositionPanel ID="startingPositionPanel" runat="server" />
      <div class="panel">
        <%# Resources.resource.Printer %> <asp:DropDownList ID="lstPrinter" runat="server" />
        <%# Resources.resource.IdenticalCopies %> <asp:TextBox ID="txtCopies" runat="server" Width="50px" />
        <wps:PrintOptionsPanel ID="printOptionsPanel" runat="server" />
        <asp:Button ID="btnPrint" runat="server" OnClick="btnPrint_Click" Text="<%# Resources.resource.PrintButton %>" />
        <asp:HyperLink ID="hlPdf" runat="server" Visible="false" Target="_blank" Text="PDF" />
        <asp:HyperLink ID="hlPrintFile" runat="server" Visible="false" Text="<%# Resources.resource.BarTenderPrintClient %>" />
        <asp:HyperLink ID="hlPrintPreview" runat="server" Target="_blank" Text="<%# Resources.resource.PrintPreview %>" />
        <a href="Default.aspx"><%# Resources.resource.BackToStart %></a>
      </div>
    </td><td style="vertical-align:top">
      <wps:PreviewPanel ID="previewPanel" runat="server" ErrorURL="Error.aspx" />
    </td></tr></table>
    <input type="hidden" id="clientPrinters" name="clientPrinters" />
    <asp:PlaceHolder ID="plcPrintClient" runat="server" />
  </form>
</body>
</html>
