/*
 * Backs the settings page of a SharePoint lookup field that can point at a list on another site,
 * and stores its settings as one '#'-joined string such as "siteUrl#Tasks#Title#Status#Owner". The
 * user enters a site URL and loads its lists, then picks a list to get its field titles, and then
 * picks a column. Each further column dropdown is filled from the one before it. OnSaveChange
 * writes the URL, list and first two columns, plus each extra column whose dropdown is visible.
 * InitializeWithField parses the string back and replays the same cascade by calling the event
 * handlers directly, so the handlers must run in chain order.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;


namespace GALREDOR.SharePoint
{
    public class EditorControl : UserControl, IFieldEditor
    {
        protected DropDownList ddlLists;
        protected DropDownList ddlColumns;
        protected DropDownList ddlColumns1;
        protected DropDownList ddlColumns2;
        protected DropDownList ddlColumns3;
        protected DropDownList ddlColumns4;
        protected Label Label1;
        protected Label Label2;
        protected Label Label3;
        protected LinkButton AddColumn;
        protected LinkButton CloseColumn;
        protected TextBox txtSiteURL;
        protected Button btnLoadLists;

        /// <summary>
        /// Applied to the controls only on the first request, in CreateChildControls.
        /// </summary>
        private string valueSiteURL = null;
        private string valueList = null;
        private string valueColumn = null;


        /// <summary>
        /// Splits on '#', so no saved part may contain '#'. A null value becomes an empty string
        /// first, and splitting that gives one element, which fails the four-segment check below.
        /// </summary>
        private string[] DetermineVariable(string Text) { return Text.Split('#'); }




        /// <summary>
        /// Restores the editor from the saved string by filling each dropdown in order and then
        /// selecting the saved entry. Each selection depends on the dropdown the step before it
        /// filled.
        /// </summary>
        public void InitializeWithField(SPField field)
        {
            if (field is CrossSiteLookup)
            {
                EnsureChildControls();
                string value = (string)field.GetCustomProperty("DelimitedPropertyValues");
                string[] splitvalue = DetermineVariable(value ?? string.Empty);
                // URL, list, column and first extra column are always written by OnSaveChange, so
                // fewer than four segments means no usable settings.
                if (splitvalue.Length < 4)
                    return;
                string siteURL = splitvalue[0];
                string List1 = splitvalue[1];
                string Column = splitvalue[2];
                string Column1 = splitvalue[3];
                string Column2 = string.Empty;
                string Column3 = string.Empty;
                string Column4 = string.Empty;
                // Segments five to seven are optional extra columns; in "u#L#A#B#C" the length is
                // 5, so Column2 becomes "C" and Column3 and Column4 stay empty.
                if (splitvalue.Length == 5)
                {
                    Column2 = splitvalue[4];
                }
                if (splitvalue.Length == 6)
                {
                    Column2 = splitvalue[4];
                    Column3 = splitvalue[5];
                }
                if (splitvalue.Length == 7)
                {
                    Column2 = splitvalue[4];
                    Column3 = splitvalue[5];
                    Column4 = splitvalue[6];
                }


                // Restoring only when the URL box is empty keeps the values a user has typed or
                // picked on a postback from being overwritten by the saved ones.
                if (string.IsNullOrEmpty(txtSiteURL.Text))
                {


                    if (splitvalue.Length == 4)
                    {
                        txtSiteURL.Text = siteURL;
                        // The load handler does not use its sender, so null is enough here; the
                        // column handlers below cast their sender, so they get the dropdown
                        // itself.
                        btnLoadLists_Click(null, null);
                        // FindByText returns null for a title that is gone; IndexOf then gives -1,
                        // which clears the selection instead of throwing.
                        ddlLists.SelectedIndex = ddlLists.Items.IndexOf(ddlLists.Items.FindByText(List1));
                        ddlLists_SelectedIndexChanged(null, null);
                        ddlColumns.SelectedIndex = ddlColumns.Items.IndexOf(ddlColumns.Items.FindByText(Column));
                        // Refills ddlColumns1 without the chosen column before its saved value is
                        // looked up.
                        ddlColumns_SelectedIndexChanged(ddlColumns, null);
                        ddlColumns1.SelectedIndex = ddlColumns1.Items.IndexOf(ddlColumns1.Items.FindByText(Column1));


                        // ddlColumns1 is shown in every restore branch because its value is always
                        // part of the saved string.
                        ddlColumns1.Visible = true;



                    }
                    if (splitvalue.Length == 5)
                    {
                        txtSiteURL.Text = siteURL;
                        btnLoadLists_Click(null, null);
                        ddlLists.SelectedIndex = ddlLists.Items.IndexOf(ddlLists.Items.FindByText(List1));
                        ddlLists_SelectedIndexChanged(null, null);
                        ddlColumns.SelectedIndex = ddlColumns.Items.IndexOf(ddlColumns.Items.FindByText(Column));
                        ddlColumns_SelectedIndexChanged(ddlColumns, null);
                        ddlColumns1.SelectedIndex = ddlColumns1.Items.IndexOf(ddlColumns1.Items.FindByText(Column1));
                        // Each extra column is selected only after the handler of the one before
                        // it has filled it.
                        ddlColumns1_SelectedIndexChanged(ddlColumns1, null);
                        ddlColumns2.SelectedIndex = ddlColumns2.Items.IndexOf(ddlColumns2.Items.FindByText(Column2));
                        ddlColumns1.Visible = true;
                        ddlColumns2.Visible = true;
                    }
                    if (splitvalue.Length == 6)
                    {
                        txtSiteURL.Text = siteURL;
                        btnLoadLists_Click(null, null);
                        ddlLists.SelectedIndex = ddlLists.Items.IndexOf(ddlLists.Items.FindByText(List1));
                        ddlLists_SelectedIndexChanged(null, null);
                        ddlColumns.SelectedIndex = ddlColumns.Items.IndexOf(ddlColumns.Items.FindByText(Column));
                        ddlColumns_SelectedIndexChanged(ddlColumns, null);
                        ddlColumns1.SelectedIndex = ddlColumns1.Items.IndexOf(ddlColumns1.Items.FindByText(Column1));
                        ddlColumns1_SelectedIndexChanged(ddlColumns1, null);
                        ddlColumns2.SelectedIndex = ddlColumns2.Items.IndexOf(ddlColumns2.Items.FindByText(Column2));
                        ddlColumns2_SelectedIndexChanged(ddlColumns2, null);
                        // ddlColumns3 is the last one filled on this branch, so its handler is not
                        // called.
                        ddlColumns3.SelectedIndex = ddlColumns3.Items.IndexOf(ddlColumns3.Items.FindByText(Column3));

                        ddlColumns1.Visible = true;
                        ddlColumns2.Visible = true;
                        ddlColumns3.Visible = true;
                    }
                    if (splitvalue.Length == 7)
                    {
                        txtSiteURL.Text = siteURL;
                        btnLoadLists_Click(null, null);
                        ddlLists.SelectedIndex = ddlLists.Items.IndexOf(ddlLists.Items.FindByText(List1));
                        ddlLists_SelectedIndexChanged(null, null);
                        ddlColumns.SelectedIndex = ddlColumns.Items.IndexOf(ddlColumns.Items.FindByText(Column));
                        ddlColumns_SelectedIndexChanged(ddlColumns, null);
                        ddlColumns1.SelectedIndex = ddlColumns1.Items.IndexOf(ddlColumns1.Items.FindByText(Column1));
                        ddlColumns1_SelectedIndexChanged(ddlColumns1, null);
                        ddlColumns2.SelectedIndex = ddlColumns2.Items.IndexOf(ddlColumns2.Items.FindByText(Column2));
                        ddlColumns2_SelectedIndexChanged(ddlColumns2, null);
                        ddlColumns3.SelectedIndex = ddlColumns3.Items.IndexOf(ddlColumns3.Items.FindByText(Column3));
                        // Fills ddlColumns4, the last dropdown in the chain; a string with more
                        // than seven segments matches none of these branches and restores nothing.
                        ddlColumns3_SelectedIndexChanged(ddlColumns3, null);
                        ddlColumns4.SelectedIndex = ddlColumns4.Items.IndexOf(ddlColumns4.Items.FindByText(Column4));


                        ddlColumns1.Visible = true;
                        ddlColumns2.Visible = true;
                        ddlColumns3.Visible = true;
                        ddlColumns4.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Appends "#" plus the value only when the dropdown is visible, so hidden extra columns
        /// drop out of the saved string.
        /// </summary>
        private string SetValueWithSharp(DropDownList ddl, string ddlvalue, string value)
        {
            if (ddl.Visible)
            {
                value += "#" + ddlvalue;
            }
            return value;

        }
        /// <summary>
        /// Builds the '#'-joined settings string in the same segment order that InitializeWithField
        /// reads back.
        /// </summary>
        public void OnSaveChange(SPField field, bool isNew)
        {

            string List1 = ddlLists.SelectedValue;

            string Column = ddlColumns.SelectedValue;

            string Column1 = ddlColumns1.SelectedValue;

            string siteURL = txtSiteURL.Text;


            CrossSiteLookup slf = field as CrossSiteLookup;
            string value = siteURL + "#" + List1 + "#" + Column + "#" + Column1;

            // Order matters: segments five to seven are read positionally, so ddlColumns2 must
            // come before ddlColumns3 and ddlColumns4.
            value = SetValueWithSharp(ddlColumns2, ddlColumns2.SelectedValue, value);
            value = SetValueWithSharp(ddlColumns3, ddlColumns3.SelectedValue, value);
            value = SetValueWithSharp(ddlColumns4, ddlColumns4.SelectedValue, value);

            // New fields go through UpdateMyCustomProperty; existing fields get the string
            // assigned to DelimitedPropertyValues.
            if(isNew)
                slf.UpdateMyCustomProperty(value);
            else
                slf.DelimitedPropertyValues = value;
        }

        /// <summary>
        /// True asks SharePoint to render this editor as its own section on the field settings
        /// page.
        /// </summary>
        public bool DisplayAsNewSection
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Wires the buttons and the cascade handlers. AutoPostBack on each dropdown makes a
        /// selection post back at once, so the next dropdown is refilled on the server.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            CloseColumn.Click += new EventHandler(CloseColumn_Click);
            AddColumn.Click += new EventHandler(AddColumn_Click);
            btnLoadLists.Click += new EventHandler(btnLoadLists_Click);
            ddlLists.AutoPostBack = true;
            ddlLists.EnableViewState = true;
            ddlLists.SelectedIndexChanged += new EventHandler(ddlLists_SelectedIndexChanged);
            ddlColumns.AutoPostBack = true;
            // ddlColumns4 is not set to post back and has no handler, because no dropdown is
            // filled from it.
            ddlColumns1.AutoPostBack = true;
            ddlColumns2.AutoPostBack = true;
            ddlColumns3.AutoPostBack = true;
            ddlColumns.EnableViewState = true;

            ddlColumns.SelectedIndexChanged += new EventHandler(ddlColumns_SelectedIndexChanged);
            ddlColumns1.SelectedIndexChanged += new EventHandler(ddlColumns1_SelectedIndexChanged);
            ddlColumns2.SelectedIndexChanged += new EventHandler(ddlColumns2_SelectedIndexChanged);
            ddlColumns3.SelectedIndexChanged += new EventHandler(ddlColumns3_SelectedIndexChanged);
            // Only on the first request, so values posted back by the user are kept.
            if (!IsPostBack)
            {
                ddlLists.SelectedValue = valueList;
                txtSiteURL.Text = valueSiteURL;
                ddlColumns.SelectedValue = valueColumn;
            }
        }

        private void ddlColumns3_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillDropDownList((DropDownList)sender, ddlColumns4);
        }

        private void ddlColumns2_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillDropDownList((DropDownList)sender, ddlColumns3);
        }

        private void ddlColumns1_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillDropDownList((DropDownList)sender, ddlColumns2);

        }

        /// <summary>
        /// Hides the last visible extra column with its label. It checks ddlColumns4, then
        /// ddlColumns3, then ddlColumns2, and stops at the first match. Hidden columns are then
        /// left out by OnSaveChange.
        /// </summary>
        private void CloseColumn_Click(object sender, EventArgs e)
        {
            List<DropDownList> cbs = new List<DropDownList>();
            cbs.Add(ddlColumns4);
            cbs.Add(ddlColumns3);
            cbs.Add(ddlColumns2);
            List<Label> lbls = new List<Label>();
            // Labels are listed in the same order as the dropdowns: Label3 goes with ddlColumns4
            // and Label1 with ddlColumns2.
            lbls.Add(Label3);
            lbls.Add(Label2);
            lbls.Add(Label1);

            for (int i = 0; i < 3; i++)
            {
                if (cbs[i].Visible)
                {
                    lbls[i].Visible = false;
                    cbs[i].Visible = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the first hidden extra column, checking ddlColumns2 to ddlColumns4 in turn, so
        /// columns are added in order. Nothing changes when all three are visible.
        /// </summary>
        private void AddColumn_Click(object sender, EventArgs e)
        {
            List<DropDownList> cbs = new List<DropDownList>();
            cbs.Add(ddlColumns2);
            cbs.Add(ddlColumns3);
            cbs.Add(ddlColumns4);
            List<Label> lbls = new List<Label>();
            lbls.Add(Label1);
            lbls.Add(Label2);
            lbls.Add(Label3);

            for (int i = 0; i < 3; i++)
            {
                if (!cbs[i].Visible)
                {
                    lbls[i].Visible = true;
                    cbs[i].Visible = true;
                    break;
                }
            }
        }
        /// <summary>
        /// Copies every value of PrevDr except its selected one into dr. Because each list is built
        /// from the one before it, earlier picks are excluded all down the chain: with columns A,
        /// B, C, D and A picked, the next list gets B, C, D, and after C is picked there the one
        /// after gets B, D.
        /// </summary>
        private void FillDropDownList(DropDownList PrevDr, DropDownList dr)
        {
            SPSite oSPSite = null;
            SPWeb oSPWeb = null;
            try
            {
                // Nothing is filled until a list is chosen, since the column names come from that
                // list.
                if (ddlLists.SelectedItem != null)
                {
                    this.EnsureChildControls();


                    // Clearing first keeps entries from an earlier selection from piling up.
                    dr.Items.Clear();
                    foreach (ListItem ls in PrevDr.Items)
                    {
                        if (!PrevDr.SelectedItem.Value.Equals(ls.Value))
                        {
                            // Adds by value only, so text and value of each new item are the same
                            // string.
                            dr.Items.Add(ls.Value);
                        }

                    }

                }
            }
            catch (Exception ex)
            {

                // An error message is shown in the site URL box, so a later load or save reads
                // that text as the URL.
                this.txtSiteURL.Text = ex.Message;
            }
            finally
            {

            }
        }

        private void ddlColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillDropDownList((DropDownList)sender, ddlColumns1);
        }



        /// <summary>
        /// Opens the site at the URL typed in the box and fills ddlLists with the titles of the
        /// root web's lists. The dropdown is cleared first, so it stays empty if the site cannot be
        /// opened.
        /// </summary>
        protected void btnLoadLists_Click(object sender, EventArgs e)
        {
            SPSite oSPSite = null;
            SPWeb oSPWeb = null;

            try
            {
                this.EnsureChildControls();

                ddlLists.Items.Clear();
                oSPSite = new SPSite(txtSiteURL.Text);

                if (oSPSite != null)
                {
                    oSPWeb = oSPSite.OpenWeb();


                    foreach (SPList oSPList in oSPWeb.Lists)
                    {
                        ddlLists.Items.Add(oSPList.Title);
                    }

                }
            }
            catch (Exception ex)
            {
                this.txtSiteURL.Text = ex.Message;
            }
            finally
            {
                // The site and web are disposed in finally, so they are released on success and on
                // error.
                if (oSPSite != null)
                    oSPSite.Dispose();
                if (oSPWeb != null)
                    oSPWeb.Dispose();
            }
        }




        /// <summary>
        /// Looks up the chosen list by its title in the site's root web and fills ddlColumns with
        /// the titles of its fields. Dropdowns further down the chain keep their old items until
        /// their own handler runs.
        /// </summary>
        protected void ddlLists_SelectedIndexChanged(object sender, EventArgs e)
        {
            SPSite oSPSite = null;
            SPWeb oSPWeb = null;

            try
            {
                if (ddlLists.SelectedItem != null)
                {
                    this.EnsureChildControls();

                    ddlColumns.Items.Clear();
                    oSPSite = new SPSite(txtSiteURL.Text);


                    oSPWeb = oSPSite.OpenWeb();
                    // The list is found by title, which matches what btnLoadLists_Click put in the
                    // dropdown.
                    SPList oSPList = oSPWeb.Lists[ddlLists.SelectedItem.Text];
                    foreach (SPField oSPField in oSPList.Fields)
                    {
                        ddlColumns.Items.Add(oSPField.Title);
                    }

                }
            }
            catch (Exception ex)
            {
                this.txtSiteURL.Text = ex.Message;
            }
            finally
            {
                if (oSPSite != null)
                    oSPSite.Dispose();
                if (oSPWeb != null)
                    oSPWeb.Dispose();
            }
        }

    }


}
