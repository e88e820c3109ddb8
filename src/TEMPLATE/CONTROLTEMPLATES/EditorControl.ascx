<%@ Control Language="C#" Inherits="GALREDOR.SharePoint.EditorControl, CrossSiteLookup" %>
<table>
  <tr><td>Site URL:</td><td><asp:TextBox ID="txtSiteURL" runat="server" Columns="50" /> <asp:Button ID="btnLoadLists" runat="server" Text="Load Lists" /></td></tr>
  <tr><td>List:</td><td><asp:DropDownList ID="ddlLists" runat="server" /></td></tr>
  <tr><td>Lookup column:</td><td><asp:DropDownList ID="ddlColumns" runat="server" /></td></tr>
  <tr><td>Connected column:</td><td><asp:DropDownList ID="ddlColumns1" runat="server" /></td></tr>
  <tr><td><asp:Label ID="Label1" runat="server" Text="Connected column 2:" Visible="false" /></td><td><asp:DropDownList ID="ddlColumns2" runat="server" Visible="false" /></td></tr>
  <tr><td><asp:Label ID="Label2" runat="server" Text="Connected column 3:" Visible="false" /></td><td><asp:DropDownList ID="ddlColumns3" runat="server" Visible="false" /></td></tr>
  <tr><td><asp:Label ID="Label3" runat="server" Text="Connected column 4:" Visible="false" /></td><td><asp:DropDownList ID="ddlColumns4" runat="server" Visible="false" /></td></tr>
  <tr><td></td><td><asp:LinkButton ID="AddColumn" runat="server" Text="Add Column" /> <asp:LinkButton ID="CloseColumn" runat="server" Text="Close Column" /></td></tr>
</table>
