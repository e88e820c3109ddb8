<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<SharePoint:RenderingTemplate ID="LookupControl" runat="server">
  <Template>
    <asp:DropDownList ID="ddlLookup" runat="server" />
    <asp:DropDownList ID="Connected" runat="server" />
    <asp:DropDownList ID="Connected2" runat="server" />
    <asp:DropDownList ID="Connected3" runat="server" />
    <asp:DropDownList ID="Connected4" runat="server" />
  </Template>
</SharePoint:RenderingTemplate>
