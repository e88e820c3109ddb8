<%@ Page Language="C#" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Xml.Linq" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<script runat="server">
    // The example host's stand-in for SharePoint's new-column and change-column pages:
    // Column.aspx?Site=...&List=..., with &Field=... to change a column.
    XElement fieldType;
    SPList list;
    SPField field;
    IFieldEditor editor;

    string Registration(string name)
    {
        return fieldType.Elements("Field").Single(f => (string)f.Attribute("Name") == name).Value;
    }

    protected void Page_Init(object sender, EventArgs e)
    {
        fieldType = XDocument.Load(Server.MapPath("~/XML/fldtypes_CrossSiteLookup.xml")).Root.Element("FieldType");
        list = new SPSite(Request["Site"]).OpenWeb().Lists[Request["List"]];
        TypeName.Text = Registration("TypeName");
        FieldName.Visible = Request["Field"] == null;
        editor = (IFieldEditor)LoadControl(Registration("FieldEditorUserControl"));
        Editor.Controls.Add((Control)editor);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        field = Request["Field"] == null ? null : list.Fields[Request["Field"]];
        editor.InitializeWithField(field);
    }

    protected void Ok_Click(object sender, EventArgs e)
    {
        if (field == null)
        {
            field = (SPField)Activator.CreateInstance(Type.GetType(Registration("FieldTypeClass"), true), list.Fields, TypeName.Text, FieldName.Text);
            editor.OnSaveChange(field, true);
            list.Fields.Add(field);
        }
        else
        {
            editor.OnSaveChange(field, false);
            field.Update();
        }
        SPField stored = list.Fields[field.InternalName];
        foreach (XElement property in fieldType.Element("PropertySchema").Descendants("Field"))
            Saved.InnerHtml += Server.HtmlEncode((string)property.Attribute("Name") + " = " + stored.GetCustomProperty((string)property.Attribute("Name"))) + "<br />";
        Saved.InnerHtml += string.Format("<a href=\"Column.aspx?Site={0}&amp;List={1}&amp;Field={2}\">Change column</a> <a href=\"Item.aspx?Site={0}&amp;List={1}\">New item</a>",
            Server.UrlEncode(Request["Site"]), Server.UrlEncode(Request["List"]), Server.UrlEncode(field.InternalName));
    }
</script>
<html>
<head><title>Column</title></head>
<body>
  <form id="form1" runat="server">
    <h1><%= Server.HtmlEncode(Request["Field"] ?? "New column") %> on <%= Server.HtmlEncode(Request["List"]) %></h1>
    <p>Type: <asp:Label ID="TypeName" runat="server" /> <asp:TextBox ID="FieldName" runat="server" /></p>
    <asp:PlaceHolder ID="Editor" runat="server" />
    <p><asp:Button ID="Ok" runat="server" Text="OK" OnClick="Ok_Click" /></p>
    <p id="Saved" runat="server"></p>
  </form>
</body>
</html>
