<%@ Control Language="C#" Inherits="PreviewPanel" %>
<div id="divImgPreview" runat="server" class="panel preview">
  <img id="imgPreview" runat="server" alt="" /><br />
  <asp:Button ID="btnUpdate" runat="server" Text="<%# Resources.resource.UpdateButton %>" />
</div>
