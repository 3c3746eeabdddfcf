<%@ Control Language="C#" Inherits="Seagull.BarTender.PrintServer.Dialogs.MobilePrinting.PromptPanel" %>
<div id="promptTitle" runat="server" class="panelTitle"><asp:Label ID="lblDataEntryFormTitle" runat="server" /></div>
<div id="divPrompt" runat="server" class="panel"></div>
