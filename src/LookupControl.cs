/*
 * Renders the edit form for the cross-site lookup field as up to five cascading dropdowns filled
 * from a list on another site. The field's '#'-separated configuration gives the site URL, the
 * list title and one column per dropdown level. CreateChildControls counts these segments to
 * decide how many levels to show, and on the first request FillDropDownList loads the distinct
 * values of the first column. Each selection change posts back, and its handler clears the deeper
 * levels and reloads the next one from rows whose previous column matches the choice. Every
 * SharePoint read switches to the process identity and afterwards re-impersonates the caller,
 * while Value joins the visible choices with ';' and its setter splits such a string back onto the
 * dropdowns.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;

namespace GALREDOR.SharePoint
{
    public class LookupControl : BaseFieldControl
    {
        #region "Identity impersonation"
        /// <summary>
        /// Set at the start of each fill: CurrentIdentity keeps the caller's identity so its token
        /// can be impersonated again once the SharePoint read is done.
        /// </summary>
        WindowsImpersonationContext impersonationContext;
        WindowsIdentity CurrentIdentity;
        #endregion

        #region "Variables and Controls"

        /// <summary>
        /// ddlLookup holds the raw values of the first configured column, while Connected to
        /// Connected4 hold values cut after their first '#'. Each handler compares against a list
        /// in that same form.
        /// </summary>
        protected DropDownList ddlLookup;
        protected DropDownList Connected;
        protected DropDownList Connected2;
        protected DropDownList Connected3;
        protected DropDownList Connected4;

        private string deger = string.Empty;

        int id1;
        int id2;
        int id3;
        int id4;
        int id5;

        #endregion

        /// <summary>
        /// Because the override is empty, base.OnPreRender does not run and the PreRender event is
        /// not raised for this control.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
        }
        #region "DropDownList1 Events"
        /// <summary>
        /// Raised by ddlLookup's auto-postback; it rebuilds Connected for the newly chosen
        /// first-level value.
        /// </summary>
        private void ddlLookup_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            FillSubDropDownList();

        }
        #endregion

        /// <summary>
        /// Names the rendering template. CreateChildControls looks up DropDownLists with the IDs
        /// ddlLookup, Connected, Connected2, Connected3 and Connected4 inside it.
        /// </summary>
        protected override string DefaultTemplateName
        {
            get
            {
                return "LookupControl";
            }
        }

        #region Properties
        // Overriding Value property


        public override object Value

        {
            // Picks the longest run of visible dropdowns starting at ddlLookup. Connected2 to
            // Connected4 are only ever shown in order, so this run matches the configured depth.
            get 
            {
                if (ddlLookup.Visible && Connected.Visible && Connected2.Visible && Connected3.Visible && Connected4.Visible == true)
                {
                    // DropDownList.Text is the selected item's value, and each part loses
                    // everything up to and including its first '#'. With no '#', IndexOf returns
                    // -1, so Remove(0, 0) keeps the whole text; for example 5;#Alpha, B and Select
                    // join as Alpha;B;Select.
                    string Deger = ddlLookup.Text.Remove(0, ddlLookup.Text.IndexOf('#') + 1) + ";" + Connected.Text.Remove(0,Connected.Text.IndexOf('#') + 1) + ";" + Connected2.Text.Remove(0, Connected2.Text.IndexOf('#') + 1) + ";" + Connected3.Text.Remove(0, Connected3.Text.IndexOf('#') + 1) + ";" + Connected4.Text.Remove(0, Connected4.Text.IndexOf('#') + 1);
                    // Every occurrence of the word Select is stripped, so an unchosen level leaves
                    // an empty segment: Alpha;B;Select becomes Alpha;B;.
                    return Deger.Replace("Select", "");
                }
                else if (ddlLookup.Visible && Connected.Visible && Connected2.Visible && Connected3.Visible == true)
                {
                    string Deger = ddlLookup.Text.Remove(0, ddlLookup.Text.IndexOf('#') + 1) + ";" + Connected.Text.Remove(0, Connected.Text.IndexOf('#') + 1) + ";" + Connected2.Text.Remove(0, Connected2.Text.IndexOf('#') + 1) + ";" + Connected3.Text.Remove(0, Connected3.Text.IndexOf('#') + 1);
                    return Deger.Replace("Select", "");
                }
                else if (ddlLookup.Visible && Connected.Visible && Connected2.Visible == true)
                {
                    string Deger = ddlLookup.Text.Remove(0, ddlLookup.Text.IndexOf('#') + 1) + ";" + Connected.Text.Remove(0, Connected.Text.IndexOf('#') + 1) + ";" + Connected2.Text.Remove(0, Connected2.Text.IndexOf('#') + 1);
                    return Deger.Replace("Select", "");
                }
                else if (ddlLookup.Visible && Connected.Visible == true)
                {
                    string Deger = ddlLookup.Text.Remove(0, ddlLookup.Text.IndexOf('#') + 1) + ";" + Connected.Text.Remove(0, Connected.Text.IndexOf('#') + 1);
                    return Deger.Replace("Select", "");
                }
                else
                {
                    // Only ddlLookup counts here, so the result contains no ';'.
                    string Deger = ddlLookup.Text.Remove(0, ddlLookup.Text.IndexOf('#') + 1);
                    return Deger.Replace("Select", "");
                }
            }
            // Points ddlLookup at an existing item and replaces each deeper level with a single
            // item holding its saved part. Those lists therefore offer no other choices until a
            // change event reloads them.
            set
            {
                // The dropdown fields are only assigned in CreateChildControls, so they must exist
                // before any of them is touched.
                EnsureChildControls();
                string newValue = value.ToString();
                // The part count decides how many levels are written. For example, A;B;C gives
                // three parts and fills ddlLookup, Connected and Connected2; six or more parts set
                // only ddlLookup.
                string[] Splitted = newValue.Split(';');

                if(Splitted.Length == 1)
                {
                    ddlLookup.Items[0].Selected = false;
                }
                // If Splitted[0] matches no item, FindByValue returns null, IndexOf yields -1 and
                // ddlLookup ends up with nothing selected.
                ddlLookup.SelectedIndex = ddlLookup.Items.IndexOf(ddlLookup.Items.FindByValue(Splitted[0].ToString()));

                if(Splitted.Length == 2)
                {
                    ddlLookup.Items[0].Selected = false;
                    ddlLookup.SelectedIndex = ddlLookup.Items.IndexOf(ddlLookup.Items.FindByValue(Splitted[0].ToString()));

                    // The saved value becomes the only item, so it can be selected without
                    // reloading that level from SharePoint.
                    Connected.Items.Clear();
                    Connected.Items.Add(Splitted[1].ToString());
                    Connected.Items.FindByValue(Splitted[1].ToString()).Selected = true;
                }

                if(Splitted.Length == 3)
                {
                    ddlLookup.Items[0].Selected = false;
                    ddlLookup.SelectedIndex = ddlLookup.Items.IndexOf(ddlLookup.Items.FindByValue(Splitted[0].ToString()));

                    Connected.Items.Clear();
                    Connected.Items.Add(Splitted[1].ToString());
                    Connected.Items.FindByValue(Splitted[1].ToString()).Selected = true;

                    Connected2.Items.Clear();
                    Connected2.Items.Add(Splitted[2].ToString());
                    Connected2.Items.FindByValue(Splitted[2].ToString()).Selected = true;
                }

                if (Splitted.Length == 4)
                {
                    ddlLookup.Items[0].Selected = false;
                    ddlLookup.SelectedIndex = ddlLookup.Items.IndexOf(ddlLookup.Items.FindByValue(Splitted[0].ToString()));

                    Connected.Items.Clear();
                    Connected.Items.Add(Splitted[1].ToString());
                    Connected.Items.FindByValue(Splitted[1].ToString()).Selected = true;

                    Connected2.Items.Clear();
                    Connected2.Items.Add(Splitted[2].ToString());
                    Connected2.Items.FindByValue(Splitted[2].ToString()).Selected = true;

                    Connected3.Items.Clear();
                    Connected3.Items.Add(Splitted[3].ToString());
                    Connected3.Items.FindByValue(Splitted[3].ToString()).Selected = true;
                }
                if (Splitted.Length == 5)
                {
                    ddlLookup.Items[0].Selected = false;
                    ddlLookup.SelectedIndex = ddlLookup.Items.IndexOf(ddlLookup.Items.FindByValue(Splitted[0].ToString()));

                    Connected.Items.Clear();
                    Connected.Items.Add(Splitted[1].ToString());
                    Connected.Items.FindByValue(Splitted[1].ToString()).Selected = true;

                    Connected2.Items.Clear();
                    Connected2.Items.Add(Splitted[2].ToString());
                    Connected2.Items.FindByValue(Splitted[2].ToString()).Selected = true;

                    Connected3.Items.Clear();
                    Connected3.Items.Add(Splitted[3].ToString());
                    Connected3.Items.FindByValue(Splitted[3].ToString()).Selected = true;

                    Connected4.Items.Clear();
                    Connected4.Items.Add(Splitted[4].ToString());
                    Connected4.Items.FindByValue(Splitted[4].ToString()).Selected = true;
                }
                
                
            }
        }

        // Overiding Focus
        public override void Focus()
        {
            // This only ensures the child dropdowns are built; no control receives focus here.
            this.EnsureChildControls();
        } 
        #endregion
        #region Fill ChheckBox and DropDownList

        /// <summary>
        /// Rebuilds the second level. It clears every lower list, then adds to Connected each
        /// distinct value of the connected column from rows whose connecting column equals
        /// ddlLookup's choice.
        /// </summary>
        private void FillSubDropDownList()
        {
            Connected.Items.Clear();
            Connected2.Items.Clear();
            Connected3.Items.Clear();
            Connected4.Items.Clear();

            // The caller is saved first, then Impersonate(IntPtr.Zero) reverts the thread to the
            // process identity so the cross-site read runs under that account.
            CurrentIdentity = WindowsIdentity.GetCurrent();
            impersonationContext = WindowsIdentity.Impersonate(IntPtr.Zero);
            WindowsIdentity.GetCurrent().Impersonate();
            try
            {
                string field1 = (string)this.Field.GetCustomProperty("DelimitedPropertyValues");
                string[] splitted = DetermineVariable(field1);
                string siteUrl = splitted[0];
                string listTitle = splitted[1];
                string connecting = splitted[2];
                string connected = splitted[3];

                // Opens the configured site and takes the list by its title; a wrong URL or title
                // throws and is handled by the catch below.
                SPSite webSite = new SPSite(siteUrl);
                SPList list = webSite.OpenWeb().Lists[listTitle];

                

                // The placeholder comes first so no real value is chosen until the user picks one;
                // Value strips it later.
                Connected.Items.Add("Select");
                foreach (SPListItem item in list.Items)
                {
                    object values = item[connecting];
                    if (values != null)
                    {
                        // The comparison uses the raw column text because ddlLookup was filled
                        // with raw values; only the entries added to Connected are cut after '#'.
                        if (item[connecting].ToString().Equals(ddlLookup.SelectedItem.Value))
                        {
                            // ListItem equality compares both Text and Value, so this check keeps
                            // duplicates out of Connected.
                            if (!Connected.Items.Contains(new System.Web.UI.WebControls.ListItem(item[connected].ToString().Remove(0, item[connected].ToString().IndexOf('#') + 1))))
                            {
                                Connected.Items.Add(item[connected].ToString().Remove(0, item[connected].ToString().IndexOf('#') + 1));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure does not propagate; it shows up as an extra ddlLookup entry holding
                // the exception message.
                ddlLookup.Items.Add(e.Message);
            }
            // This runs after both the try and the catch, so the caller's identity is impersonated
            // again whether or not the read failed.
            impersonationContext = WindowsIdentity.Impersonate(CurrentIdentity.Token);
            WindowsIdentity.GetCurrent().Impersonate();
        }

        /// <summary>
        /// Loads the first level on the initial request. ddlLookup and Connected both start with a
        /// Select placeholder, and ddlLookup receives each distinct raw value of the connecting
        /// column, skipping null cells.
        /// </summary>
        private void FillDropDownList()
        {
            CurrentIdentity = WindowsIdentity.GetCurrent();
            impersonationContext = WindowsIdentity.Impersonate(IntPtr.Zero);
            WindowsIdentity.GetCurrent().Impersonate();
            try
            {
                string field1 = (string)this.Field.GetCustomProperty("DelimitedPropertyValues");
                string[] splitted = DetermineVariable(field1);
                string siteUrl = splitted[0];
                string listTitle = splitted[1];
                string connecting = splitted[2];
                string connected = splitted[3];

                SPSite webSite = new SPSite(siteUrl);
                SPList list = webSite.OpenWeb().Lists[listTitle];

                Connected.Items.Add("Select");
                ddlLookup.Items.Add("Select");
                foreach (SPListItem item in list.Items)
                {
                    object values = item[connecting];
                    if (values != null)
                    {
                        if (!ddlLookup.Items.Contains(new ListItem(values.ToString())))
                            ddlLookup.Items.Add(values.ToString());

                        // With nothing chosen yet, DropDownList reports its first entry, the
                        // Select placeholder, as selected. So this matches only rows whose value
                        // is the text Select, and otherwise Connected keeps just its placeholder.
                        if (item[connecting].ToString().Equals(ddlLookup.SelectedItem.Value))
                        {
                            if (!Connected.Items.Contains(new System.Web.UI.WebControls.ListItem(item[connected].ToString())))
                            {
                                Connected.Items.Add(item[connected].ToString());
                            }
                        }
                    }
                }
                if (ddlLookup.Items.Count == 0) //For Debugging propose
                {
                    ddlLookup.Items.Add("No items found!");
                }
            }
            catch (Exception e)
            {
                ddlLookup.Items.Add(e.Message);
            }
            impersonationContext = WindowsIdentity.Impersonate(CurrentIdentity.Token);
            WindowsIdentity.GetCurrent().Impersonate();
        }
        #endregion
        #region Main

        /// <summary>
        /// Returns early when there is no field or in display mode, leaving the dropdown fields
        /// unset. Otherwise it finds the dropdowns in the template, shows one level per configured
        /// column, wires the cascade, and fills the first level on a non-postback request.
        /// </summary>
        protected override void CreateChildControls()
        {
            if (Field == null)
                return;
            base.CreateChildControls();

            // If this is a Display control, get out
            if (ControlMode == SPControlMode.Display )
                return;

            // Get references to the separate element in our ascx file
            ddlLookup = (DropDownList)TemplateContainer.FindControl("ddlLookup");
            Connected = (DropDownList)TemplateContainer.FindControl("Connected");
            Connected2 = (DropDownList)TemplateContainer.FindControl("Connected2");
            Connected3 = (DropDownList)TemplateContainer.FindControl("Connected3");
            Connected4 = (DropDownList)TemplateContainer.FindControl("Connected4");

            // ddlLookup and Connected keep their template visibility. The three deeper levels
            // start hidden, and DetermineTheDrpDownList shows the configured ones.
            Connected2.Visible = false;
            Connected3.Visible = false;
            Connected4.Visible = false;
            string field1 = (string)this.Field.GetCustomProperty("DelimitedPropertyValues");


            // A configuration with n segments has n - 1 '#' separators, and the decrement below
            // turns that into n - 2, the number of columns. For example, url#list#A#B#C has four
            // separators, giving 3.
            int VisibleDrCount = 0;
            for (int i = 0; i < field1.Length; i++)
            {
                if (field1[i] == '#')
                {
                    VisibleDrCount++;
                }
            }
            VisibleDrCount--;
            DetermineTheDrpDownList(VisibleDrCount);

            // AutoPostBack posts back on every change so the matching handler can refill the next
            // level. Connected4 is the last level and has no handler.
            ddlLookup.AutoPostBack = true;
            ddlLookup.SelectedIndexChanged += new EventHandler(ddlLookup_SelectedIndexChanged);

            Connected.AutoPostBack = true;
            Connected.SelectedIndexChanged += new EventHandler(Connected_SelectedIndexChanged);

            Connected2.AutoPostBack = true;
            Connected2.SelectedIndexChanged += new EventHandler(Connected2_SelectedIndexChanged);

            Connected3.AutoPostBack = true;
            Connected3.SelectedIndexChanged += new EventHandler(Connected3_SelectedIndexChanged);

            

            if (ddlLookup == null)
            {
                throw new ArgumentException("ddlLookup is null. Corrupted LookupControl.ascx file.");
            }
            #region "Fill DDL only if page is not postback"
            // Only the first request loads ddlLookup. On postbacks the lists keep what view state
            // restores, and the change handlers rebuild the lower levels.
            if(!this.Page.IsPostBack)
            {
                try
                {
                    FillDropDownList();
                }
                catch (Exception x)
                {
                    // FillDropDownList catches errors inside its own try block, so this entry
                    // appears only for a failure in the identity switching around that block.
                    ddlLookup.Items.Add("Error retrieving values");
                }
            }
            #endregion

        }
        #endregion 

        // Connected3_SelectedIndexChanged
        #region "Dropdown Events"

        private void Connected3_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refills Connected4 from rows whose connected3 column, cut after its first '#',
            // equals Connected3's choice. Unlike the other levels, Connected4 gets no Select
            // placeholder, so its first match is displayed as chosen.
            Connected4.Items.Clear();
            CurrentIdentity = WindowsIdentity.GetCurrent();
            impersonationContext = WindowsIdentity.Impersonate(IntPtr.Zero);
            WindowsIdentity.GetCurrent().Impersonate();
            try
            {
                string field1 = (string)this.Field.GetCustomProperty("DelimitedPropertyValues");
                string[] splitted = DetermineVariable(field1);
                string siteUrl = splitted[0];
                string listTitle = splitted[1];
                string connecting = splitted[2];
                string connected = splitted[3];
                string connected2 = splitted[4];
                string connected3 = splitted[5];
                string connected4 = string.Empty;
                // Segment 6 exists only with seven segments, which is exactly when Connected4 is
                // shown, so it is read only then.
                if (Connected4.Visible == true)
                {
                    connected4 = splitted[6];
                }
       
                SPSite webSite = new SPSite(siteUrl);
                SPList list = webSite.OpenWeb().Lists[listTitle];

                foreach (SPListItem item in list.Items)
                {
                    object values = item[connected3];
                    if (values != null)
                    {
                        // The visibility test comes after the match, and && stops before
                        // item[connected4] is read with an empty column name while that level is
                        // hidden.
                        if (item[connected3].ToString().Remove(0, item[connected3].ToString().IndexOf('#') + 1).Equals(Connected3.SelectedItem.Value) && Connected4.Visible == true)
                        {
                            if (item[connected4]!= null)
                            {
                                if (!Connected4.Items.Contains(new System.Web.UI.WebControls.ListItem(item[connected4].ToString().Remove(0, item[connected4].ToString().IndexOf('#') + 1))))
                                {
                                    Connected4.Items.Add(item[connected4].ToString().Remove(0, item[connected4].ToString().IndexOf('#') + 1));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception i)
            {
                ddlLookup.Items.Add(i.Message);
            }
            impersonationContext = WindowsIdentity.Impersonate(CurrentIdentity.Token);
            WindowsIdentity.GetCurrent().Impersonate();
        }

        /// <summary>
        /// Refills Connected3 after a Connected2 change, clearing Connected4 too. Both sides of the
        /// match are in cut form, because Connected2's own items were cut after '#'.
        /// </summary>
        private void Connected2_SelectedIndexChanged(object sender, EventArgs e)
        {
            Connected3.Items.Clear();
            Connected4.Items.Clear();
            CurrentIdentity = WindowsIdentity.GetCurrent();
            impersonationContext = WindowsIdentity.Impersonate(IntPtr.Zero);
            WindowsIdentity.GetCurrent().Impersonate();
            try
            {
                string field1 = (string)this.Field.GetCustomProperty("DelimitedPropertyValues");
                string[] splitted = DetermineVariable(field1);
                string siteUrl = splitted[0];
                string listTitle = splitted[1];
                string connecting = splitted[2];
                string connected = splitted[3];
                string connected2 = splitted[4];
                string connected3 = string.Empty;
                // Segment 5 is read only when Connected3 is shown, which requires at least six
                // segments.
                if (Connected3.Visible == true)
                {
                    connected3 = splitted[5];
                }

                SPSite webSite = new SPSite(siteUrl);
                SPList list = webSite.OpenWeb().Lists[listTitle];
                Connected3.Items.Add("Select");

                foreach (SPListItem item in list.Items)
                {
                    object values = item[connected2];
                    if (values != null)
                    {
                        if (item[connected2].ToString().Remove(0, item[connected2].ToString().IndexOf('#') + 1).Equals(Connected2.SelectedItem.Value) && Connected3.Visible == true)
                        {
                            if (item[connected3] != null)
                            {
                                if (!Connected3.Items.Contains(new System.Web.UI.WebControls.ListItem(item[connected3].ToString().Remove(0, item[connected3].ToString().IndexOf('#') + 1))))
                                {
                                    Connected3.Items.Add(item[connected3].ToString().Remove(0, item[connected3].ToString().IndexOf('#') + 1));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception h)
            {
                ddlLookup.Items.Add(h.Message);
            }
            impersonationContext = WindowsIdentity.Impersonate(CurrentIdentity.Token);
            WindowsIdentity.GetCurrent().Impersonate();
        }

        /// <summary>
        /// Clears Connected2 to Connected4 so no deeper choice from the previous path survives,
        /// then refills Connected2 for the chosen Connected value.
        /// </summary>
        private void Connected_SelectedIndexChanged(object sender, EventArgs e)
        {
            Connected2.Items.Clear();
            Connected3.Items.Clear();
            Connected4.Items.Clear();
            CurrentIdentity = WindowsIdentity.GetCurrent();
            impersonationContext = WindowsIdentity.Impersonate(IntPtr.Zero);
            WindowsIdentity.GetCurrent().Impersonate();
            try
            {
                string field1 = (string)this.Field.GetCustomProperty("DelimitedPropertyValues");
                string[] splitted = DetermineVariable(field1);
                string siteUrl = splitted[0];
                string listTitle = splitted[1];
                string connecting = splitted[2];
                string connected = splitted[3];
                string connected2 = string.Empty;
                // While Connected2 is hidden, connected2 stays empty, and the Visible test in the
                // loop keeps it from being used as a column name.
                if (Connected2.Visible == true)
                {
                    connected2 = splitted[4];
                }
                SPSite webSite = new SPSite(siteUrl);
                SPList list = webSite.OpenWeb().Lists[listTitle];
                Connected2.Items.Add("Select");

                foreach (SPListItem item in list.Items)
                {
                    object values = item[connected];
                    if (values != null)
                    {
                        // Connected holds cut values, so each row's column is cut the same way
                        // before comparing; for example, 3;#Beta matches a chosen Beta.
                        if (item[connected].ToString().Remove(0, item[connected].ToString().IndexOf('#') + 1).Equals(Connected.SelectedItem.Value) && Connected2.Visible == true)
                        {
                            if (item[connected2] != null)
                            {
                                if (!Connected2.Items.Contains(new System.Web.UI.WebControls.ListItem(item[connected2].ToString().Remove(0, item[connected2].ToString().IndexOf('#') + 1))))
                                {
                                    Connected2.Items.Add(item[connected2].ToString().Remove(0, item[connected2].ToString().IndexOf('#') + 1));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception f)
            {
                ddlLookup.Items.Add(f.Message);
            }
            impersonationContext = WindowsIdentity.Impersonate(CurrentIdentity.Token);
            WindowsIdentity.GetCurrent().Impersonate();
        }
        #endregion

        #region "Helper functions"
        /// <summary>
        /// ddlLookup and Connected always cover the first two columns. Each further column turns on
        /// the next of Connected2, Connected3 and Connected4, in that order.
        /// </summary>
        private void DetermineTheDrpDownList(int VisibleDrCount)
        {
            // For example, 3 columns leave 1 and show only Connected2, and 5 columns show all
            // three. With more than 5, the loop indexes past the three-entry list and throws
            // ArgumentOutOfRangeException.
            VisibleDrCount -= 2;
            List<DropDownList> VisibleDDL = new List<DropDownList>();
            VisibleDDL.Add(Connected2);
            VisibleDDL.Add(Connected3);
            VisibleDDL.Add(Connected4);

            for(int i=0; i< VisibleDrCount; i++)
            {
                VisibleDDL[i].Visible = true;
            }
        }

        /// <summary>
        /// After splitting on '#': [0] is the site URL, [1] the list title, [2] the column for
        /// ddlLookup, [3] the column for Connected, and [4] to [6] the columns for Connected2 to
        /// Connected4.
        /// </summary>
        private string[] DetermineVariable(string Text)
        {
            return Text.Split('#');
        }
        #endregion
    }
}
