<%@ Control Language="C#" Inherits="AdminPanel" %>
<%@ Register TagPrefix="dxe" Namespace="DevExpress.Web.ASPxEditors" Assembly="DevExpress.Web.ASPxEditors.v11.1" %>
<div class="admin">
  <h1><%# Resources.resource.AdminPageTitle %></h1>
  <div id="divLockedError" runat="server" visible="false" class="error"><%# Resources.resource.AdminLocked %></div>
  <div id="divReloadedImages" runat="server" visible="false" class="info"><%# Resources.resource.ImagesReloaded %></div>
  <asp:HiddenField ID="hfTabNum" runat="server" Value="0" />
  <asp:HiddenField ID="hfLastTabNum" runat="server" Value="0" />
  <asp:HiddenField ID="hfCompatiblePrinters" runat="server" />
  <div id="tabContent" runat="server">
    <div class="tabs">
      <span id="tab0" runat="server" class="tab current"><a href="javascript:SelectTab(0)"><%# Resources.resource.General %></a></span>
      <span id="tab1" runat="server" class="tab unselected"><a href="javascript:SelectTab(1)"><%# Resources.resource.Formats %></a></span>
      <span id="tab2" runat="server" class="tab unselected"><a href="javascript:SelectTab(2)"><%# Resources.resource.Printing %></a></span>
    </div>
    <asp:MultiView ID="MultiView1" runat="server" ActiveViewIndex="0">
      <asp:View ID="viewGeneral" runat="server">
        <h3><%# Resources.resource.BtProcessesTitle %></h3>
        <p><%# Resources.resource.BtProcessesCaption %> <dxe:ASPxSpinEdit ID="btProcessSpinner" runat="server" Width="60px" /><br />
          <asp:Label ID="lblBtProcessTip" runat="server" /></p>
        <h3><%# Resources.resource.LocalizationTitle %></h3>
        <p><%# Resources.resource.CultureCaption %> <asp:DropDownList ID="lstCulture" runat="server" /><br /><%# Resources.resource.LocalizationTip %></p>
      </asp:View>
      <asp:View ID="viewFormats" runat="server">
        <h3><%# Resources.resource.FormatSelectionTitle %></h3>
        <p><%# Resources.resource.PreviewHeightCaption %>
          <asp:DropDownList ID="lstPreviewHeight" runat="server" onchange="HideTextBoxes()"><asp:ListItem Value="AUTO">Auto</asp:ListItem><asp:ListItem Value="CUSTOM">Custom</asp:ListItem></asp:DropDownList>
          <dxe:ASPxSpinEdit ID="previewHeightSpinner" runat="server" Width="70px" /></p>
        <p><%# Resources.resource.PreviewWidthCaption %>
          <asp:DropDownList ID="lstPreviewWidth" runat="server" onchange="HideTextBoxes()"><asp:ListItem Value="AUTO">Auto</asp:ListItem><asp:ListItem Value="CUSTOM">Custom</asp:ListItem></asp:DropDownList>
          <dxe:ASPxSpinEdit ID="previewWidthSpinner" runat="server" Width="70px" /></p>
        <p><%# Resources.resource.PreviewLayoutCaption %>
          <asp:DropDownList ID="lstLayout" runat="server"><asp:ListItem Value="FREE">Floating</asp:ListItem><asp:ListItem Value="STATIC">Columns</asp:ListItem></asp:DropDownList>
          <%# Resources.resource.Columns %> <dxe:ASPxSpinEdit ID="numColumnsSpinner" runat="server" Width="60px" MinValue="1" MaxValue="20" />
          <%# Resources.resource.NumPreviewsPerPageCaption %> <dxe:ASPxSpinEdit ID="numPerPageSpinner" runat="server" Width="60px" MinValue="1" MaxValue="200" /></p>
        <h3><%# Resources.resource.DocumentLocationTitle %></h3>
        <div id="divLibrarianFolderPath" runat="server"><asp:RadioButton ID="rdoUseLibrarian" runat="server" GroupName="repository" onclick="UpdateRepositoryOption()" /><%# Resources.resource.UseLibrarianFilesCaption %>
          <asp:TextBox ID="txtLibrarianFolderPath" runat="server" CssClass="InputBox" /></div>
        <div id="divLocalDocumentsPath" runat="server"><asp:RadioButton ID="rdoUseLocalFiles" runat="server" GroupName="repository" onclick="UpdateRepositoryOption()" /><%# Resources.resource.UseLocalFilesCaption %>
          <asp:TextBox ID="txtLocalDocumentsPath" runat="server" CssClass="InputBox" /></div>
        <h3><%# Resources.resource.DocumentCachingTitle %></h3>
        <p><asp:CheckBox ID="chkEnableDocumentCaching" runat="server" onclick="UpdateDocumentCacheOption()" /><%# Resources.resource.EnableDocumentCaching %>
          <span id="spanDocumentCache"><%# Resources.resource.NumberOfDocumentsToCache %> <dxe:ASPxSpinEdit ID="documentCacheSpinner" runat="server" Width="60px" MinValue="1" MaxValue="1000" /></span></p>
        <h3><%# Resources.resource.SaveFormatTitle %></h3>
        <p><asp:DropDownList ID="saveOptions" runat="server"><asp:ListItem>Never</asp:ListItem><asp:ListItem>If serialized</asp:ListItem><asp:ListItem>If changed</asp:ListItem></asp:DropDownList></p>
        <p><asp:Button ID="btnReloadImages" runat="server" /></p>
      </asp:View>
      <asp:View ID="viewPrinting" runat="server">
        <h3><%# Resources.resource.PrintOptionsTitle %></h3>
        <p><asp:CheckBox ID="chkServer" runat="server" /><%# Resources.resource.AllowServerPrint %></p>
        <div id="divServerPrinters" runat="server" class="printerList"></div>
        <p><asp:CheckBox ID="chkClient" runat="server" onclick="UpdateClientPrintControlVisibility()" /><%# Resources.resource.AllowClientPrint %>
          <%# Resources.resource.PrintClientMethodLabel %>
          <asp:DropDownList ID="printClientList" runat="server"><asp:ListItem>Auto</asp:ListItem><asp:ListItem>ActiveX</asp:ListItem><asp:ListItem>Java</asp:ListItem></asp:DropDownList></p>
        <div id="divClientPrinters" runat="server" class="printerList"></div>
        <p><%# Resources.resource.CompatibleModelsTitle %> <asp:DropDownList ID="lstCompatibleModels" runat="server" onchange="OnCompatibleModelChange()" /><br />
          <%# Resources.resource.PrinterModelsCaption %> <input id="txtAllowModels" runat="server" type="text" class="InputBox" onchange="StoreCompatibleModels()" /><br />
          <%# Resources.resource.NeverAllowModelsCaption %> <input id="txtNeverAllowModels" runat="server" type="text" class="InputBox" onchange="StoreCompatibleModels()" /></p>
        <p><asp:CheckBox ID="chkAcrobat" runat="server" /><%# Resources.resource.AllowPDFExport %></p>
        <p><asp:CheckBox ID="chkCOMPrinting" runat="server" /><%# Resources.resource.AllowCOMPortPrint %>
          <asp:CheckBox ID="chkLPTPrinting" runat="server" /><%# Resources.resource.AllowLPTPortPrint %>
          <asp:CheckBox ID="chkTCPPrinting" runat="server" /><%# Resources.resource.AllowTCPAddressPrint %></p>
        <h3><%# Resources.resource.Layout %></h3>
        <p><asp:CheckBox ID="chkGraphicalPrompt" runat="server" /><%# Resources.resource.ShowPromptPanel %><br />
          <asp:CheckBox ID="chkQueryPromptList" runat="server" /><%# Resources.resource.ShowQueryPanel %><br />
          <asp:CheckBox ID="chkSubstringList" runat="server" /><%# Resources.resource.ShowSubstringPanel %><br />
          <asp:CheckBox ID="chkPreview" runat="server" /><%# Resources.resource.ShowPreviewPanel %><br />
          <asp:CheckBox ID="chkStartingPosition" runat="server" /><%# Resources.resource.ShowStartingPositionPanel %><br />
          <asp:CheckBox ID="chkShowFormatName" runat="server" /><%# Resources.resource.ShowFormatName %><br />
          <asp:CheckBox ID="chkShowConfirmationMessage" runat="server" /><%# Resources.resource.ShowConfirmationMessage %><br />
          <%# Resources.resource.MaxNumberPreviewImages %> <dxe:ASPxSpinEdit ID="maxPreviewSpinner" runat="server" Width="60px" MinValue="1" MaxValue="100" /></p>
      </asp:View>
    </asp:MultiView>
    <p class="buttons"><asp:Button ID="btnLeaveSave" runat="server" /> <a href="Admin.aspx?leave=1"><%# Resources.resource.Back %></a></p>
  </div>
</div>
