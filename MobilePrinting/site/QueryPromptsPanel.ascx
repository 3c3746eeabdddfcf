<%@ Control Language="C#" Inherits="QueryPromptsPanel" %>
<div id="divQueryPrompts" runat="server" class="panel"></div>
