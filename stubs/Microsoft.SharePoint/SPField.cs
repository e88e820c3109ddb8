// Stand-in for SharePoint's object model: columns and the request context.
// A list keeps each column's schema (field class, name, custom properties); every lookup creates a
// fresh instance of the field class, and only SPField.Update() writes properties back, as in SharePoint.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Columns live as schema records (field class, name and properties). The indexer, enumeration
    /// and Add each build a new instance of the stored class through Activator, passing the
    /// collection and the name, and Add also calls OnAdded on its instance. SPContext.Current keeps
    /// one context in HttpContext.Current.Items.
    /// </summary>
    public enum SPAddFieldOptions
    {
        Default = 0
    }

    public class SPField
    {
        private readonly SPFieldCollection fields;
        internal readonly Dictionary<string, object> Properties;

        public SPField(SPFieldCollection fields, string fieldName)
        {
            this.fields = fields;
            SPFieldCollection.Schema schema = fields.Find(fieldName);
            InternalName = schema.Name;
            Properties = new Dictionary<string, object>(schema.Properties);
        }

        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            this.fields = fields;
            InternalName = displayName;
            Properties = new Dictionary<string, object>();
        }

        public string InternalName { get; private set; }

        public string Title
        {
            // In this stub Title always equals InternalName, whereas in SharePoint it is the
            // display name, which can differ from the internal name.
            get { return InternalName; }
        }

        public object GetCustomProperty(string propertyName)
        {
            object value;
            return Properties.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetCustomProperty(string propertyName, object propertyValue)
        {
            Properties[propertyName] = propertyValue;
        }

        public virtual void OnAdded(SPAddFieldOptions op)
        {
        }

        public virtual void Update()
        {
            fields.Find(InternalName).Properties = new Dictionary<string, object>(Properties);
        }

        public virtual BaseFieldControl FieldRenderingControl
        {
            get { return null; }
        }
    }

    public class SPFieldText : SPField
    {
        public SPFieldText(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
        {
        }

        public SPFieldText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
        }
    }

    public class SPFieldCollection : IEnumerable
    {
        internal class Schema
        {
            public Type Type;
            public string Name;
            public Dictionary<string, object> Properties = new Dictionary<string, object>();
        }

        private readonly List<Schema> schemas;

        internal SPFieldCollection(IEnumerable<string> textFields)
        {
            schemas = textFields.Select(name => new Schema { Type = typeof(SPFieldText), Name = name }).ToList();
        }

        internal Schema Find(string name)
        {
            Schema schema = schemas.Find(s => s.Name == name);
            if (schema == null)
                throw new ArgumentException("Column '" + name + "' does not exist. It may have been deleted by another user.");
            return schema;
        }

        private SPField Create(Schema schema)
        {
            return (SPField)Activator.CreateInstance(schema.Type, this, schema.Name);
        }

        public SPField this[string name]
        {
            get { return Create(Find(name)); }
        }

        public IEnumerator GetEnumerator()
        {
            return schemas.Select(Create).ToList().GetEnumerator();
        }

        public string Add(SPField field)
        {
            Schema schema = new Schema { Type = field.GetType(), Name = field.InternalName, Properties = new Dictionary<string, object>(field.Properties) };
            schemas.Add(schema);
            Create(schema).OnAdded(SPAddFieldOptions.Default);
            return schema.Name;
        }
    }

    // One context per HTTP request; the host page sets the list and item it works on.
    public class SPContext
    {
        public static SPContext Current
        {
            get
            {
                IDictionary items = HttpContext.Current.Items;
                return (SPContext)(items[typeof(SPContext)] ?? (items[typeof(SPContext)] = new SPContext()));
            }
        }

        public SPList List { get; set; }

        public SPListItem ListItem { get; set; }
    }
}
