/*
 * Tests the cross-site lookup column end to end against the example host: a column is built
 * through the column page's postbacks, then items are created and edited through cascading
 * drop-downs filled from the chosen site. Through IClassFixture all tests in the class share one
 * Host, started before the first test and stopped after the last. Data saved by one test stays in
 * the host for the others, so the tests that write to Customers use distinct field names. Results
 * are checked by searching the HTML the host returns after a save.
 */
using System;
using Xunit;

namespace CrossSiteLookup.Tests
{
    // Each job of the column type, run through the example host's pages as a browser does.
    public class JobTests : IClassFixture<Host>
    {
        /// <summary>
        /// Geo is the site that holds the source list Places. Sales is the query prefix naming the
        /// site and list being edited, and a list name is appended to it.
        /// </summary>
        private const string Geo = "http://localhost/sites/geo";
        private const string Sales = "Site=http://localhost/sites/sales&List=";

        // The new-column page up to the lookup column (Country) and its connected column (Region).
        private static Browser NewColumn(string list)
        {
            // The order matters because each Post reads names and options from the previous reply.
            // For example, ddlColumns only has Country among its options after ddlLists has posted
            // Places.
            return new Browser().Open("Column.aspx?" + Sales + list)
                .Post("btnLoadLists", "txtSiteURL", Geo)
                .Post("ddlLists", "ddlLists", "Places")
                .Post("ddlColumns", "ddlColumns", "Country")
                .Post("ddlColumns1", "ddlColumns1", "Region");
        }

        // A column with two extra levels: Country, Region, City, District (the last three are lookup columns, "ID;#Value").
        private static Browser CreateColumn(string list, string name)
        {
            // Each AddColumn postback adds the next level, and that level's drop-down is set by
            // the postback after it.
            return NewColumn(list)
                .Post("AddColumn").Post("ddlColumns2", "ddlColumns2", "City")
                .Post("AddColumn").Post("ddlColumns3", "ddlColumns3", "District")
                .Post("Ok", "FieldName", name);
        }

        private static Browser NewItem(string list, params string[] values)
        {
            Browser page = new Browser().Open("Item.aspx?" + Sales + list);
            // values are applied to these levels in order, so at most four can be given; fewer
            // values leave the later levels unset.
            string[] levels = { "ddlLookup", "Connected", "Connected2", "Connected3" };
            for (int i = 0; i < values.Length; i++)
                page.Post(levels[i], levels[i], values[i]);
            return page;
        }

        [Fact]
        public void CreateColumnStoresAllSixParts()
        {
            Browser page = NewColumn("Customers").Post("AddColumn");
            Assert.Equal(new[] { "Title", "City", "District" }, page.Options("ddlColumns2"));
            page.Post("ddlColumns2", "ddlColumns2", "City").Post("AddColumn").Post("ddlColumns3", "ddlColumns3", "District")
                .Post("Ok", "FieldName", "Created");
            // The stored value is the site, the list and the five column names joined by '#'. The
            // '<' after District anchors the end of the value, so an extra level would fail the
            // match.
            Assert.Contains("DelimitedPropertyValues = " + Geo + "#Places#Country#Region#City#District<", page.Html);
        }

        [Fact]
        public void ChangeColumnRestoresAndStoresTheChange()
        {
            CreateColumn("Customers", "Changed");
            // Adding &Field= opens the saved column, whose parts should come back in the URL box
            // and the drop-downs.
            Browser page = new Browser().Open("Column.aspx?" + Sales + "Customers&Field=Changed");
            Assert.Equal(Geo, page.Value("txtSiteURL"));
            Assert.Equal(new[] { "Places", "Country", "Region", "City", "District" },
                new[] { page.Selected("ddlLists"), page.Selected("ddlColumns"), page.Selected("ddlColumns1"), page.Selected("ddlColumns2"), page.Selected("ddlColumns3") });
            // Swapping City and District between the last two levels shows that the stored order
            // follows the drop-downs and not the original order.
            page.Post("ddlColumns2", "ddlColumns2", "District").Post("ddlColumns3", "ddlColumns3", "City").Post("Ok");
            Assert.Contains("DelimitedPropertyValues = " + Geo + "#Places#Country#Region#District#City<", page.Html);

            // A column saved with nothing filled in ("###"): the change page opens and shows why no lists load.
            new Browser().Open("Column.aspx?" + Sales + "Customers").Post("Ok", "FieldName", "Blank");
            Assert.Contains("could not be found", new Browser().Open("Column.aspx?" + Sales + "Customers&Field=Blank").Value("txtSiteURL"));
        }

        [Fact]
        public void NewItemCascadesDownEveryLevelAndStoresTheValue()
        {
            CreateColumn("Orders", "Place");
            Browser page = new Browser().Open("Item.aspx?" + Sales + "Orders");
            // "Select" comes first at every level, ahead of the values.
            Assert.Equal(new[] { "Select", "France", "Germany", "Italy" }, page.Options("ddlLookup"));
            page.Post("ddlLookup", "ddlLookup", "Germany");
            Assert.Equal(new[] { "Select", "Bavaria", "Saxony" }, page.Options("Connected"));
            page.Post("Connected", "Connected", "Bavaria");
            Assert.Equal(new[] { "Select", "Munich", "Nuremberg" }, page.Options("Connected2"));
            page.Post("Connected2", "Connected2", "Munich");
            Assert.Equal(new[] { "Select", "Schwabing", "Altstadt" }, page.Options("Connected3"));
            page.Post("Connected3", "Connected3", "Altstadt").Post("Save");
            // The item stores the four picked values joined by ';', from Country down to District.
            Assert.Contains("Place = Germany;Bavaria;Munich;Altstadt<", page.Html);
        }

        [Fact]
        public void EditItemRestoresAndStoresTheChangedValue()
        {
            CreateColumn("Visits", "Place");
            string saved = NewItem("Visits", "France", "Provence", "Nice", "Cimiez").Post("Save").Html;
            // The "Edit item N" text on the saved page gives the new item's ID, which is then used
            // to reopen the item.
            string id = System.Text.RegularExpressions.Regex.Match(saved, "Edit item (\\d+)").Groups[1].Value;
            Browser page = new Browser().Open("Item.aspx?" + Sales + "Visits&ID=" + id);
            Assert.Equal(new[] { "France", "Provence", "Nice", "Cimiez" },
                new[] { page.Selected("ddlLookup"), page.Selected("Connected"), page.Selected("Connected2"), page.Selected("Connected3") });
            page.Post("ddlLookup", "ddlLookup", "Italy").Post("Connected", "Connected", "Tuscany")
                .Post("Connected2", "Connected2", "Siena").Post("Connected3", "Connected3", "Camollia").Post("Save");
            Assert.Contains("Place = Italy;Tuscany;Siena;Camollia<", page.Html);

            // An item saved with nothing picked (";;;") opens with "Select".
            saved = NewItem("Visits").Post("Save").Html;
            id = System.Text.RegularExpressions.Regex.Match(saved, "Edit item (\\d+)").Groups[1].Value;
            Assert.Equal("Select", new Browser().Open("Item.aspx?" + Sales + "Visits&ID=" + id).Selected("ddlLookup"));
        }

        [Fact]
        public void UnknownSiteShowsTheErrorInTheUrlBox()
        {
            Browser page = new Browser().Open("Column.aspx?" + Sales + "Customers").Post("btnLoadLists", "txtSiteURL", "http://localhost/sites/none");
            // This is exactly the message SPSite's constructor throws for an unknown URL; the page
            // shows it in the URL box.
            Assert.Equal("The Web application at http://localhost/sites/none could not be found. Verify that you have typed the URL correctly.", page.Value("txtSiteURL"));
        }

        [Fact]
        public void CloseColumnHidesTheLastLevelAndTheSavedValueLosesIt()
        {
            Browser page = NewColumn("Customers").Post("AddColumn").Post("ddlColumns2", "ddlColumns2", "City").Post("AddColumn").Post("CloseColumn");
            // Name throws when no control named ddlColumns3 remains on the page, so the assertion
            // shows that the last level was removed.
            Assert.Throws<Exception>(() => page.Name("ddlColumns3"));
            page.Post("Ok", "FieldName", "Closed");
            // With the fourth level closed, the value ends at City and District is gone.
            Assert.Contains("DelimitedPropertyValues = " + Geo + "#Places#Country#Region#City<", page.Html);
        }
    }
}
