/*
 * Defines a SharePoint text field type that carries a '#'-delimited configuration string in its
 * DelimitedPropertyValues custom property and is edited through a LookupControl. A value staged
 * with UpdateMyCustomProperty is parked in a static dictionary keyed by the hash of the current
 * SPContext, so any instance read in that context returns it. Update then writes the effective
 * value to the field's metadata, saves, and drops the staged entry.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
namespace GALREDOR.SharePoint
{
    public class CrossSiteLookup : SPFieldText
    {
        private string _delimitedPropertyValues;
        /// <summary>
        /// Shared by every instance of the class; an entry lasts from UpdateMyCustomProperty until
        /// the next Update in the same context.
        /// </summary>
        private static Dictionary<int, string> dictUpdatedPropertyValue = new Dictionary<int, string>();
        public CrossSiteLookup(SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {
            Init();
        }

        public CrossSiteLookup(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
            Init();
        }

        private void Init()
        {
        }

        public string DelimitedPropertyValues
        {
            get
            {
                // A staged value for the current context takes priority over this instance's own
                // field, so a value staged on another instance in that context is still returned.
                return dictUpdatedPropertyValue.ContainsKey(ContextId) ? dictUpdatedPropertyValue[ContextId] : _delimitedPropertyValues;
            }

            set
            {
                _delimitedPropertyValues = value;
            }

        }

        public void UpdateMyCustomProperty(string value)
        {
            dictUpdatedPropertyValue[ContextId] = value;
        }

        public int ContextId
        {
            get
            {
                return SPContext.Current.GetHashCode();
            }
        }

        public override void OnAdded(SPAddFieldOptions op)
        {
            base.OnAdded(op);
            // Calling Update right after the field is added stores the configuration string along
            // with the new field.
            Update();
        }

        public override void Update()
        {
            // Ensure that value gets saved to metadata
            if (DelimitedPropertyValues != null)
            {
                
                // A null value skips this write and leaves any stored property unchanged.
                SetCustomProperty("DelimitedPropertyValues", DelimitedPropertyValues);
            }

            base.Update();

            // The entry is removed only after base.Update, because the staged value had to be read
            // above first.
            if (dictUpdatedPropertyValue.ContainsKey(ContextId))
                dictUpdatedPropertyValue.Remove(ContextId);
        }

        public override BaseFieldControl FieldRenderingControl
        {
            get
            {
                BaseFieldControl fieldControl = new LookupControl();
                fieldControl.FieldName = InternalName;
                return fieldControl;
            }
        }
    }
}
