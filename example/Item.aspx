<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<script runat="server">
    // The example host's stand-in for SharePoint's new-item and edit-item forms:
    // Item.aspx?Site=...&List=..., with &ID=... to edit an item.
    SPListItem item;
    List<BaseFieldControl> controls = new List<BaseFieldControl>();

    protected void Page_Init(object sender, EventArgs e)
    {
        SPList list = new SPSite(Request["Site"]).OpenWeb().Lists[Request["List"]];
        item = Request["ID"] == null ? list.AddItem() : list.GetItemById(int.Parse(Request["ID"]));
        SPContext.Current.List = list;
        SPContext.Current.ListItem = item;
        foreach (SPField field in list.Fields)
        {
            BaseFieldControl control = field.FieldRenderingControl;
            if (control == null)
                continue;
            control.ID = field.InternalName;
            control.ControlMode = item.ID == 0 ? SPControlMode.New : SPControlMode.Edit;
            Fields.Controls.Add(new LiteralControl("<p>" + Server.HtmlEncode(field.Title) + ": "));
            Fields.Controls.Add(control);
            Fields.Controls.Add(new LiteralControl("</p>"));
            controls.Add(control);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack && item.ID != 0)
            foreach (BaseFieldControl control in controls)
                if (item[control.FieldName] != null)
                    control.Value = item[control.FieldName];
    }

    protected void Save_Click(object sender, EventArgs e)
    {
        foreach (BaseFieldControl control in controls)
            item[control.FieldName] = control.Value;
        item.Update();
        foreach (BaseFieldControl control in controls)
            Saved.InnerHtml += Server.HtmlEncode(control.FieldName + " = " + item[control.FieldName]) + "<br />";
        Saved.InnerHtml += string.Format("<a href=\"Item.aspx?Site={0}&amp;List={1}&amp;ID={2}\">Edit item {2}</a>",
            Server.UrlEncode(Request["Site"]), Server.UrlEncode(Request["List"]), item.ID);
    }
</script>
<html>
<head><title>Item</title></head>
<body>
  <form id="form1" runat="server">
    <h1><%= Request["ID"] == null ? "New item" : "Item " + Server.HtmlEncode(Request["ID"]) %> in <%= Server.HtmlEncode(Request["List"]) %></h1>
    <asp:PlaceHolder ID="Fields" runat="server" />
    <p><asp:Button ID="Save" runat="server" Text="Save" OnClick="Save_Click" /></p>
    <p id="Saved" runat="server"></p>
  </form>
</body>
</html>
