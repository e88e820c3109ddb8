/*
 * Runs the example host's start and stop scripts around the tests and drives its pages over HTTP,
 * scraping the returned HTML with regular expressions. Browser keeps the last page's URL and HTML:
 * Open sets both, and each Post rebuilds the form from that HTML, sends it to the same URL and
 * replaces Html with the reply, so Name, Options, Selected and Value read the latest page. Url and
 * the script argument both use port 8091, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace CrossSiteLookup.Tests
{
    // Starts the example host on a port of its own for the tests, and ends it after them.
    public class Host : IDisposable
    {
        public const string Url = "http://127.0.0.1:8091/";
        private static readonly string Example = Path.Combine(FindRoot(AppDomain.CurrentDomain.BaseDirectory), "example");

        public Host()
        {
            Run("start");
        }

        public void Dispose()
        {
            Run("stop");
        }

        private static string FindRoot(string dir)
        {
            // TrimEnd('/') makes a path with a trailing slash step up a level instead of returning
            // itself, so "/repo/tests/bin/" becomes "/repo/tests/bin" and its parent is
            // "/repo/tests".
            return File.Exists(Path.Combine(dir, "example", "start")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        private static void Run(string script)
        {
            Process process = Process.Start(new ProcessStartInfo("bash", Path.Combine(Example, script) + " 8091") { UseShellExecute = false });
            // Waits for the script to finish and throws on a nonzero exit code, so a host that
            // fails to start or stop fails the fixture instead of the tests running against
            // nothing.
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new Exception("example/" + script + " failed");
        }
    }

    // Drives a page as a browser does: a postback sends the form's hidden fields, text boxes and
    // selected options, with __EVENTTARGET set for an AutoPostBack control or the name of a button.
    public class Browser
    {
        private static readonly HttpClient Http = new HttpClient();
        private string url;
        public string Html { get; private set; }

        public Browser Open(string page)
        {
            url = Host.Url + page;
            // .Result blocks until the whole page is read, so every Browser call runs
            // synchronously.
            Html = Http.GetStringAsync(url).Result;
            return this;
        }

        // Posts back with the controls named by the end of their names set to the values given.
        public Browser Post(string control, params string[] changes)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Submit buttons are left out here and added below only for the button being clicked;
            // an input without a value attribute is sent as "".
            foreach (Match input in Regex.Matches(Html, "<input [^>]*>"))
                if (!input.Value.Contains("type=\"submit\""))
                    form[Attribute(input.Value, "name")] = Attribute(input.Value, "value") ?? "";
            // Each select sends the option a browser would send, read through Selected with the
            // select's full name.
            foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
                form[select.Groups[1].Value] = Selected(select.Groups[1].Value);
            // changes is read as control/value pairs, so ("txtSiteURL", url) sets the field whose
            // name ends in txtSiteURL; Name resolves that full name from the current HTML.
            for (int i = 0; i < changes.Length; i += 2)
                form[Name(changes[i])] = changes[i + 1];
            // The pattern expects type, name and value in this order inside the tag. If a submit
            // button's name ends in control, its name and value are posted as a click; otherwise
            // control is treated as an AutoPostBack control and named in __EVENTTARGET.
            Match button = Regex.Match(Html, "<input type=\"submit\" name=\"([^\"]*" + Regex.Escape(control) + ")\" value=\"([^\"]*)\"");
            if (button.Success)
                form[button.Groups[1].Value] = button.Groups[2].Value;
            else
                form["__EVENTTARGET"] = Name(control);
            HttpResponseMessage response = Http.PostAsync(url, new FormUrlEncodedContent(form)).Result;
            Html = response.Content.ReadAsStringAsync().Result;
            // Html already holds the error page at this point, and it becomes the exception
            // message.
            if (!response.IsSuccessStatusCode)
                throw new Exception(Html);
            return this;
        }

        public string Name(string control)
        {
            // Matches either a name attribute or an escaped __doPostBack argument; the optional
            // prefix must end in '$', so "ddlLists" finds "ctl00$Main$ddlLists" but not
            // "xddlLists".
            Match name = Regex.Match(Html, "(?:name=\"|__doPostBack\\(&#39;)((?:[^\"&]*\\$)?" + Regex.Escape(control) + ")[\"&]");
            if (!name.Success)
                throw new Exception(control + " is not on the page");
            return name.Groups[1].Value;
        }

        public string[] Options(string control)
        {
            // Returns the HTML-decoded option texts in page order, or an empty array when no such
            // select is on the page.
            return Regex.Matches(SelectTag(control), "<option[^>]*>([^<]*)</option>").Cast<Match>().Select(o => HttpUtility.HtmlDecode(o.Groups[1].Value)).ToArray();
        }

        // The option a browser sends: the one marked selected, else the first.
        public string Selected(string control)
        {
            string select = SelectTag(control);
            // This pattern only finds selected when it comes before value in the option tag.
            Match option = Regex.Match(select, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success)
                option = Regex.Match(select, "<option[^>]* value=\"([^\"]*)\"");
            return HttpUtility.HtmlDecode(option.Groups[1].Value);
        }

        private string SelectTag(string control)
        {
            // Gives "" when nothing matches, so Options then returns no options and Selected
            // returns "".
            return Regex.Match(Html, "<select name=\"[^\"]*\\$?" + Regex.Escape(control) + "\".*?</select>", RegexOptions.Singleline).Value;
        }

        public string Value(string control)
        {
            // Returns the first input whose name ends in control; it gives null when there is no
            // such input or when the input has no value.
            return Attribute(Regex.Match(Html, "<input [^>]*name=\"[^\"]*" + Regex.Escape(control) + "\"[^>]*>").Value, "value");
        }

        private static string Attribute(string tag, string name)
        {
            // The leading space keeps "name" from matching inside a longer attribute such as
            // "data-name".
            Match value = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : null;
        }
    }
}
