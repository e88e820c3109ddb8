// Stand-in for SharePoint's object model: sites, lists and items, read once per process from the
// XML data file that the host's Web.config names (appSettings "SharePointDataFile") and kept in memory.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// SPSite finds its SPWeb in a static dictionary filled on first use from the data file's Site
    /// elements, keyed by URL trimmed, stripped of trailing slashes and lower-cased. Each SPList
    /// loads its Item elements through AddItem, the indexer and Update, which numbers items from 1.
    /// </summary>
    public class SPSite : IDisposable
    {
        private static readonly Dictionary<string, SPWeb> Webs = XDocument
            .Load(HostingEnvironment.MapPath(ConfigurationManager.AppSettings["SharePointDataFile"]))
            .Root.Elements("Site").ToDictionary(site => Key((string)site.Attribute("Url")), site => new SPWeb(site));

        private readonly SPWeb web;

        public SPSite(string requestUrl)
        {
            // Only a URL that is equal to a site's URL after Key is found here, whereas SharePoint
            // also opens a site from the URL of a page inside it.
            if (!Webs.TryGetValue(Key(requestUrl), out web))
                throw new FileNotFoundException("The Web application at " + requestUrl + " could not be found. Verify that you have typed the URL correctly.");
        }

        private static string Key(string url)
        {
            return (url ?? string.Empty).Trim().TrimEnd('/').ToLowerInvariant();
        }

        public SPWeb OpenWeb()
        {
            return web;
        }

        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        internal SPWeb(XElement site)
        {
            Lists = new SPListCollection((string)site.Attribute("Url"), site.Elements("List").Select(list => new SPList(list)));
        }

        public SPListCollection Lists { get; private set; }

        public void Dispose()
        {
        }
    }

    public class SPListCollection : List<SPList>
    {
        private readonly string url;

        internal SPListCollection(string url, IEnumerable<SPList> lists) : base(lists)
        {
            this.url = url;
        }

        public SPList this[string title]
        {
            get
            {
                SPList list = Find(l => string.Equals(l.Title, title, StringComparison.OrdinalIgnoreCase));
                if (list == null)
                    throw new ArgumentException("List '" + title + "' does not exist at site with URL '" + url + "'.");
                return list;
            }
        }
    }

    public class SPList
    {
        internal SPList(XElement list)
        {
            Title = (string)list.Attribute("Title");
            Fields = new SPFieldCollection(list.Elements("Field").Select(field => (string)field.Attribute("Name")));
            Items = new List<SPListItem>();
            foreach (XElement item in list.Elements("Item"))
            {
                SPListItem listItem = AddItem();
                foreach (XAttribute value in item.Attributes())
                    listItem[value.Name.LocalName] = value.Value;
                listItem.Update();
            }
        }

        public string Title { get; private set; }

        public SPFieldCollection Fields { get; private set; }

        public List<SPListItem> Items { get; private set; }

        public SPListItem AddItem()
        {
            return new SPListItem(this);
        }

        public SPListItem GetItemById(int id)
        {
            SPListItem item = Items.Find(i => i.ID == id);
            if (item == null)
                throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return item;
        }
    }

    public class SPListItem
    {
        private readonly SPList list;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SPListItem(SPList list)
        {
            this.list = list;
        }

        public int ID { get; private set; }

        public object this[string fieldName]
        {
            get
            {
                object value;
                return values.TryGetValue(fieldName, out value) ? value : null;
            }
            set
            {
                values[fieldName] = value;
            }
        }

        // A new item gets the next ID and joins its list.
        public void Update()
        {
            if (ID != 0)
                return;
            ID = list.Items.Count == 0 ? 1 : list.Items.Max(i => i.ID) + 1;
            list.Items.Add(this);
        }
    }
}
