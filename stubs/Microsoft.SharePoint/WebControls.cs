// Stand-in for SharePoint's web controls: the base of a field's rendering control, its templates,
// and the field editor interface.
using System.IO;
using System.Linq;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>
    /// Field controls get their column from SPContext.Current.List by FieldName, giving null while
    /// no list is set. CreateChildControls stops at the first matching template and leaves the
    /// container empty when none matches.
    /// </summary>
    public enum SPControlMode
    {
        Invalid,
        Display,
        Edit,
        New
    }

    public interface IFieldEditor
    {
        bool DisplayAsNewSection { get; }

        void InitializeWithField(SPField field);

        void OnSaveChange(SPField field, bool isNew);
    }

    public class TemplateContainer : Control, INamingContainer
    {
    }

    [ParseChildren(true)]
    public class RenderingTemplate : Control
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template { get; set; }
    }

    public class BaseFieldControl : Control, INamingContainer
    {
        public string FieldName { get; set; }

        public SPField Field
        {
            get { return SPContext.Current.List == null ? null : SPContext.Current.List.Fields[FieldName]; }
        }

        public SPControlMode ControlMode { get; set; }

        protected virtual string DefaultTemplateName
        {
            get { return null; }
        }

        public virtual object Value { get; set; }

        protected TemplateContainer TemplateContainer { get; private set; }

        // Instantiates the RenderingTemplate whose ID is DefaultTemplateName, found among the
        // .ascx files under ~/_controltemplates/.
        protected override void CreateChildControls()
        {
            TemplateContainer = new TemplateContainer();
            Controls.Add(TemplateContainer);
            foreach (string file in Directory.GetFiles(Page.Server.MapPath("~/_controltemplates"), "*.ascx"))
            {
                RenderingTemplate template = Page.LoadControl("~/_controltemplates/" + Path.GetFileName(file))
                    .Controls.OfType<RenderingTemplate>().FirstOrDefault(t => t.ID == DefaultTemplateName);
                if (template != null)
                {
                    template.Template.InstantiateIn(TemplateContainer);
                    return;
                }
            }
        }
    }
}
