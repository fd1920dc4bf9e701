/*
 * Tests the browse window: a full auto-browse run on the sample sites, stopping and closing, and
 * its private steps called one at a time. Those steps are link extraction, the HTTP fetch with its
 * status codes, the robots rules, resolving relative links, and the split BP, IX and EL files with
 * their readers. BrowseWindow sets private fields by reflection, so a single step can be called
 * without a run. Page builds a page row with only the fields those steps read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using static Crawler.Tests.TestEnv;

namespace Crawler.Tests
{
    /// <summary>
    /// The browse window: jobs 10-12 of JOBS.md, and the rules its crawl rests on, against the
    /// stand-ins (stubs/start.sh): DNS on 127.0.0.1:53 and the sample sites on 127.0.0.1:80.
    /// </summary>
    public class MainFormTests
    {
        /// <summary>A control window and browse window 1, set on one site as the crawl sets them.</summary>
        static MainForm BrowseWindow(string site, int perFile = 1000)
        {
            // perFile is the number of rows per numbered file. The file test passes 2 so that five
            // rows span three files.
            Reset(perFile: perFile);
            MainForm browse = NewBrowse(StartControl());
            Set(browse, "baseUrl", site);
            Set(browse, "siteToBeBrowsed", site);
            // The IP is set directly, so the fetch needs no DNS lookup.
            Set(browse, "nextIPAddress", "127.0.0.1");
            return browse;
        }

        static MainForm.structPages Page(int row, string folder, string page, int level = 1)
        {
            // U holds the page name too, and P the site's address. Other fields keep their
            // defaults.
            return new MainForm.structPages { R = row, L = level, F = folder, A = page, U = page, P = "http://alpha.test" };
        }

        [Fact]
        public void Start_ReadsTheFieldsTheCrawlUses()
        {
            Reset();
            Write("T_Sites.txt", "alpha.test");
            ControlForm ctrl = StartControl();
            MainForm browse = NewBrowse(ctrl);
            Ctl<TextBox>(browse, "textBoxLevel").Text = "1"; // robots.txt is a level 1 page
            TextBox dnsWait = Ctl<TextBox>(browse, "textBoxDNSWait");
            dnsWait.Text = ""; // cleared to type a new value
            dnsWait.Text = "2";
            // The private DNSWait field follows the box once the new value is typed.
            Assert.Equal(2, Get(browse, "DNSWait"));

            Click(browse, "buttonAutoBrowse");

            Assert.True(WaitBrowseEnd(browse, 60));
            // The run leaves alpha.test in BrowsedAll, keeps no copy of robots.txt, and leaves the
            // first page row unbrowsed.
            Assert.Equal(new[] { "alpha.test" }, ctrl.dcSitesBrowsedAll.Keys.ToArray());
            Assert.False(File.Exists(Path.Combine(Files, "a", "l", "p", "alpha.test", "R_alpha.test_robots.txt")));
            Assert.Equal("False", Fields(Read("a/l/p/alpha.test/T_alpha.test_BP_1_.txt")[0])[3]);
            ctrl.Dispose();
        }

        [Fact]
        public void Stop_EndsTheLoopAfterTheCurrentSite()
        {
            Reset();
            Write("T_Sites.txt", "alpha.test", "beta.test", "gamma.test");
            ControlForm ctrl = StartControl();
            MainForm browse = NewBrowse(ctrl);
            Click(browse, "buttonAutoBrowse");
            Assert.True(Pump(() => ctrl.dcSites.Values.Any(s => s.C == -100), 30)); // a site is reserved, the next waits for the IP

            // Stop disables itself at once. The loop then finishes the site in hand, so at least
            // one site is browsed and gamma.test is still listed.
            Click(browse, "buttonStop");

            Assert.False(Ctl<Button>(browse, "buttonStop").Enabled);
            Assert.True(WaitBrowseEnd(browse, 60));
            Assert.StartsWith("Auto browse finalized", Ctl<Label>(browse, "labelUrlBrowsed").Text);
            Assert.NotEmpty(ctrl.dcSitesBrowsed);
            Assert.True(ctrl.dcSites.ContainsKey("gamma.test"));
            // A window's own Stop does not set the control window's stop-all flag.
            Assert.False(ctrl._bStopAll);
            ctrl.Dispose();
        }

        [Fact]
        public void AllSitesReservedByAnotherWindow_LoopEndsWhenRestartIsOff()
        {
            Reset();
            Write("T_Sites.txt", "alpha.test");
            ControlForm ctrl = StartControl();
            Ctl<CheckBox>(ctrl, "checkBoxRestartBrowse").Checked = false;
            MainForm browse = NewBrowse(ctrl);
            // -100 in C is the same reserved mark the stop test waits for.
            ctrl.updateSiteListElement("alpha.test", false, -100, "", -1, -1, -1, -1, -1, -1); // as browse window 2 reserves it

            Click(browse, "buttonAutoBrowse");

            Assert.True(WaitBrowseEnd(browse, 30));
            Assert.StartsWith("Auto browse finalized", Ctl<Label>(browse, "labelUrlBrowsed").Text);
            // WaitOne(0) succeeds only when no other thread holds _mSincron. The test then
            // releases the lock it has just taken.
            Assert.True(Utils._mSincron.WaitOne(0)); // and the lock is free
            Utils._mSincron.ReleaseMutex();
            ctrl.Dispose();
        }

        [Fact]
        public void Closing_RefusedWhileBrowsing()
        {
            Reset();
            Write("T_Sites.txt", "alpha.test");
            ControlForm ctrl = StartControl();
            MainForm browse = NewBrowse(ctrl);
            Click(browse, "buttonAutoBrowse");

            using (Dialogs dialogs = new Dialogs())
            {
                browse.Close();
                // DoEvents lets the closing handler run and show its refusal.
                Application.DoEvents();
                Assert.Equal(new[] { "Messages Browse / 1|Please stop the browsing first|ReadOnly" }, dialogs.Seen);
            }
            Assert.True(browse.Visible);

            Click(browse, "buttonStop");
            Assert.True(WaitBrowseEnd(browse, 60));
            browse.Close();
            Assert.True(browse.IsDisposed);
            // Closing the window brings the control window's count back to 0.
            Assert.Equal(0, ctrl.nTotalFormsRunning);
            ctrl.Dispose();
        }

        [Fact]
        public void Links_TakenFromAnchorsFramesAndIframes_SkippedKindsLeftOut()
        {
            MainForm browse = BrowseWindow("alpha.test");
            Set(browse, "nLastPageNoInFile", 2);
            // The third argument returns by reference and is still empty after a successful
            // extraction.
            object[] args = { 2, Page(2, "/", "", 0), "" };

            Assert.True((bool)Call(browse, "extractLinksFromPage", args));

            Assert.Equal("", args[2]);
            // The home page's links to the site, in the order found, all one level below their
            // level-0 parent.
            Assert.Equal(new[] { "/about.html", "/docs/guide.html", "/old.html", "/private/secret.html", "/missing.html", "/chunked.html", "/frame.html" },
                browse.dcPages.Values.Select(p => p.F + p.A));
            Assert.All(browse.dcPages.Values, p => Assert.Equal(1, p.L));
            // Links to other sites go to dcLinks, one for each target site, each with the home
            // page as its source.
            Assert.Equal(new[] { "beta.test", "nowhere.test" }, browse.dcLinks.Values.Select(l => l.O));
            Assert.All(browse.dcLinks.Values, l => Assert.Equal("http://alpha.test/", l.U));

            Set(browse, "baseUrl", "beta.test");
            browse.dcPages.Clear();
            Call(browse, "extractLinksFromPage", 2, Page(2, "/", "", 0), "");
            // From beta.test's home page only its two pages are taken.
            Assert.Equal(new[] { "/left.html", "/right.html" }, browse.dcPages.Values.Select(p => p.F + p.A));
            browse.Dispose();
        }

        [Fact]
        public void Retr_StatusCodesRedirectsAndChunkedBodies()
        {
            MainForm browse = BrowseWindow("alpha.test");
            // The arguments are IP, host, port (empty here), path, site address, a flag, and the
            // Location returned by reference.
            object[] args = { "127.0.0.1", "alpha.test", "", "/", "http://alpha.test", false, "" };
            System.Func<string, string> get = url =>
            {
                args[3] = url;
                args[6] = "";
                // The Location is cleared before each call and read back from args[6], where retr
                // sets it.
                return (string)Call(browse, "retr", args);
            };

            Assert.Contains("<title>Alpha home</title>", get("/"));
            Assert.Equal(200, Get(browse, "nLastHTTPResponseCode"));
            // A redirect returns no body, and its target comes back from the Location header.
            Assert.Equal("", get("/old.html"));
            Assert.Equal(301, Get(browse, "nLastHTTPResponseCode"));
            Assert.Equal("http://alpha.test/new.html", args[6]);
            string moved = "HTTP/1.1 302 Found\r\nLOCATION: http://alpha.test/Docs/Guide.html\r\n";
            // The header is found whatever its case, and the address keeps its own case.
            Assert.Equal("http://alpha.test/Docs/Guide.html", browse.getLocationFromPage(ref moved));
            Assert.Equal("", get("/missing.html"));
            // A 404 is stored as its negative.
            Assert.Equal(-404, Get(browse, "nLastHTTPResponseCode"));

            string chunked = get("/chunked.html");
            Assert.Equal(200, Get(browse, "nLastHTTPResponseCode"));
            Assert.Contains("Transfer-Encoding: chunked", chunked);
            Assert.Contains("<body>This page came in chunks. <a href=\"about.html\">", chunked);
            // The chunk size lines are gone from the body, leaving the chunks joined.
            Assert.DoesNotMatch(new Regex("\r\n[0-9a-fA-F]+\r\n"), chunked);

            Assert.Contains("Disallow: /private/", get("/robots.txt")); // and kept for the robots rules
            Assert.Contains("Disallow: /private/", File.ReadAllText(Path.Combine(Files, "a", "l", "p", "alpha.test", "R_alpha.test_robots.txt")));

            args[2] = "1"; // nothing listens there
            Assert.Equal("", get("/"));
            // -801 is the code set when the connection fails.
            Assert.Equal(-801, Get(browse, "nLastHTTPResponseCode"));
            browse.Dispose();
        }

        [Fact]
        public void RobotsTxt_AllowAndDisallowLines()
        {
            MainForm browse = BrowseWindow("alpha.test");
            // The kept file starts with the request line and a <HTTPRESPONSE> marker before the
            // rules. Text after a # on a rule line is ignored.
            Write("a/l/p/alpha.test/R_alpha.test_robots.txt", "GET /robots.txt HTTP/1.1", "<HTTPRESPONSE>", "# rules",
                "User-agent: *", "Allow: /private/open.html", "Disallow: /private/ # keep out", "Disallow: /tmp");
            System.Func<string, string, bool> allowed = (folder, page) => (bool)Call(browse, "checkPageInRobotsTxt", Page(5, folder, page));

            Assert.True(allowed("/", "about.html"));
            Assert.True(allowed("/private/", "open.html")); // the first line that fits decides
            Assert.False(allowed("/private/", "secret.html"));
            // "Disallow: /tmp" also covers the folder /tmp/ with an empty page.
            Assert.False(allowed("/tmp/", ""));
            Set(browse, "baseUrl", "beta.test"); // no robots.txt kept: all allowed
            Assert.True(allowed("/private/", "secret.html"));
            browse.Dispose();
        }

        [Fact]
        public void RelativeLinks_ResolvedAgainstTheParentFolder()
        {
            MainForm browse = BrowseWindow("alpha.test");
            System.Func<string, string, string> resolve = (link, parent) =>
            {
                // The link and the parent folder go in. Page and folder come back by reference in
                // args[2] and args[3].
                object[] args = { link, parent, "", "" };
                Call(browse, "getPageAndFolderFromUrl", args);
                return args[3] + "|" + args[2];
            };

            Assert.Equal("/docs/|guide.html", resolve("docs/guide.html", "/"));
            Assert.Equal("/docs/|about.html", resolve("about.html", "/docs/"));
            Assert.Equal("/|about.html", resolve("../about.html", "/docs/"));
            Assert.Equal("/a/|c.html", resolve("http://www.alpha.test/a/./b/../c.html", "/x/"));
            Assert.Equal("/|", resolve("/", "/docs/"));
            Assert.Equal("/news/|new", resolve("/news/new", "/")); // the page's name inside a folder's stays
            browse.Dispose();
        }

        [Fact]
        public void PageIndexAndLinkFiles_WrittenSplitAndReadBack()
        {
            MainForm browse = BrowseWindow("alpha.test", perFile: 2);
            // The site's folder for pages plus the T_alpha.test prefix. The helpers add _BP, _IX
            // or _EL and the file number.
            string folder = Utils.getFolderForFile("alpha.test", "Pages") + "T_alpha.test";
            // Five pages: 1 and 2 browsed, 1 to 3 with code 200, and the rest at -1.
            for (int i = 1; i <= 5; i++)
                browse.dcPages.Add(i, new MainForm.structPages { R = i, L = 1, F = "/", A = "p" + i + ".html", B = i <= 2, H = i <= 3 ? 200 : -1 });

            Call(browse, "DDAppendText", browse.dcPages, folder + "_BP", 1, 5, false);
            // The same rows and range, with the last argument set to true, write the index form
            // instead of page rows.
            Call(browse, "DDAppendText", browse.dcPages, folder + "_IX", 1, 5, true);

            // With 2 rows per file, five rows make files _1_, _2_ and _3_ holding 2, 2 and 1.
            Assert.Equal(new[] { 2, 2, 1 }, new[] { 1, 2, 3 }.Select(n => Read("a/l/p/alpha.test/T_alpha.test_BP_" + n + "_.txt").Length));
            // Row 3 as written: unset text fields are empty, and the flags and codes appear as
            // set.
            Assert.Equal("3<V>1<V>3<V>False<V><V><V>/<V>p3.html<V><V><V>200<V><V><V>False<V>0<V>True", Read("a/l/p/alpha.test/T_alpha.test_BP_2_.txt")[0]);
            string index = (string)Call(browse, "DDReadIndex", folder + "_IX", 5);
            // Each index line is the salted hash of folder plus page, in row order.
            Assert.Equal(browse.dcPages.Values.Select(p => browse.getSaltedHash(p.F + p.A)), index.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries));

            Dictionary<int, MainForm.structPages> valid = new Dictionary<int, MainForm.structPages>();
            // The static reader counts the site's rows that have a response code: pages 1 to 3.
            Assert.Equal(3, MainForm.DDReadText(ref valid, "alpha.test", (ControlForm)Get(browse, "frmCtrl"))); // pages with a response code
            object[] next = { folder + "_BP", null, new ControlForm.structSites { N = 5, L = 2 } };
            // The instance reader returns the number of the first unbrowsed row, 3, and hands that
            // row back in next[1].
            Assert.Equal(3, Call(browse, "DDReadText", next)); // the first page not yet browsed
            MainForm.structPages third = (MainForm.structPages)next[1];
            third.B = true;
            Call(browse, "DDUpdateInText", third, browse.dcPages, folder + "_BP", 5, 5);
            next[1] = null;
            // Once row 3 is marked browsed and rewritten in its own file, the first unbrowsed row
            // is 4.
            Assert.Equal(4, Call(browse, "DDReadText", next));

            Dictionary<int, MainForm.structLinks> links = new Dictionary<int, MainForm.structLinks>();
            for (int i = 1; i <= 3; i++)
                links.Add(i, new MainForm.structLinks { U = "http://alpha.test/", L = "http://site" + i + ".test/", O = "site" + i + ".test", D = "20260101", N = 1 });
            browse.nTotalOutLinksDetected = 3;
            Call(browse, "DDAppendText", links, folder + "_EL", 0);
            // The second append starts after row 3, so its row is numbered 4. With 2 per file,
            // keys 3 and 4 land in EL_2.
            Call(browse, "DDAppendText", new Dictionary<int, MainForm.structLinks> { { 1, links[1] } }, folder + "_EL", 3);
            Dictionary<int, MainForm.structLinks> second = new Dictionary<int, MainForm.structLinks>();
            MainForm.DDReadText(ref second, folder + "_EL_2_.txt");
            Assert.Equal(new[] { 3, 4 }, second.Keys);
            Assert.Equal(new[] { "site3.test", "site1.test" }, second.Values.Select(l => l.O));
            // The first file holds links 1 and 2.
            Assert.Equal(2, browse.DDCountLinksFromFile(folder + "_EL_1_.txt"));
            browse.Dispose();
        }
    }
}
