/*
 * Drives the CalculateInbound dialog against files written under the test folder, then checks the
 * files it writes and the messages it shows. The helpers build rows in the <V>-separated layouts
 * of page files (BP) and outbound link files (EL), open the dialog on a new control window with a
 * site name typed in, and read the sitemap's addresses back. The sitemap button works within the
 * click. The inbound button starts a scan on another thread, so those tests pump the message loop
 * until _bCalculateIsRunning turns false. Each test begins with Reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static Crawler.Tests.TestEnv;

namespace Crawler.Tests
{
    /// <summary>The sitemap dialog: jobs 13 and 14 of JOBS.md.</summary>
    public class CalculateInboundTests
    {
        /// <summary>
        /// Builds a 16-field page row. Field 3 is the browsed flag, always True here, and field 10
        /// is the response code, which decides whether the sitemap keeps the page. Folder and page
        /// go in fields 6 and 7, and together they form the page's path.
        /// </summary>
        static string PageRow(int row, string folder, string page, int code)
        {
            return row + "<V>1<V>" + row + "<V>True<V>" + page + "<V>http://alpha.test<V>" + folder + "<V>" + page + "<V>20260101<V>20260102<V>" + code + "<V><V><V>False<V>0<V>True";
        }

        /// <summary>
        /// Builds a 6-field link row: row, linking page, target address, target site, date and
        /// count. The inbound scan keeps a row when field 3 names the site typed in the dialog.
        /// </summary>
        static string LinkRow(int row, string from, string to, string toSite)
        {
            return row + "<V>" + from + "<V>" + to + "<V>" + toSite + "<V>20260101<V>1";
        }

        /// <summary>
        /// The name is typed exactly as the caller passes it, so a test can check how the dialog
        /// trims it and lowers its case.
        /// </summary>
        static CalculateInbound Dialog(string site)
        {
            CalculateInbound dialog = new CalculateInbound(StartControl());
            dialog.Show();
            Ctl<TextBox>(dialog, "textBoxSite").Text = site;
            return dialog;
        }

        /// <summary>
        /// Sorting makes the check independent of the order the pages were written in. InnerText
        /// returns the unescaped text, so an &amp; written as &amp;amp; reads back as &amp;.
        /// </summary>
        static string[] Locs(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.GetElementsByTagName("loc").Cast<XmlNode>().Select(n => n.InnerText).OrderBy(l => l).ToArray();
        }

        [Fact]
        public void CreateSitemap_OneUrlForEachPageWithAResponseCode()
        {
            Reset();
            // The pages are split over two numbered BP files, so the dialog must read past the
            // first one. Rows 2 and 5 both hold "/", which the sitemap lists once. Row 6's 301
            // still counts as a response. Row 3's -1 is the only page dropped, which leaves five
            // addresses.
            Write("a/l/p/alpha.test/T_alpha.test_BP_1_.txt", PageRow(1, "/robots.txt", "", 200), PageRow(2, "/", "", 200),
                PageRow(3, "/", "about.html", -1), PageRow(4, "/docs/", "guide.html", 200));
            Write("a/l/p/alpha.test/T_alpha.test_BP_2_.txt", PageRow(5, "/", "", 200), PageRow(6, "/", "new.html", 301), PageRow(7, "/", "find.html?q=a&p=2", 200));
            CalculateInbound dialog = Dialog(" www.Alpha.test ");

            Click(dialog, "buttonSitemap");

            // The sitemap sits in the site's own folder, next to its BP files, named
            // T_<site>_SM.xml.
            string sitemap = Path.Combine(Files, "a", "l", "p", "alpha.test", "T_alpha.test_SM.xml");
            Assert.Equal(new[] { "http://www.alpha.test/", "http://www.alpha.test/docs/guide.html", "http://www.alpha.test/find.html?q=a&p=2",
                "http://www.alpha.test/new.html", "http://www.alpha.test/robots.txt" }, Locs(sitemap)); // an address's & is escaped
            // Each lastmod is today's date in yyyy-MM-dd form, not a date taken from the rows.
            Assert.Equal(5, File.ReadAllLines(sitemap).Count(l => l == "<lastmod>" + DateTime.Now.ToString("yyyy-MM-dd") + "</lastmod>"));
            Assert.True(Ctl<Button>(dialog, "buttonSitemap").Enabled);

            // The rows are narrowed to a single unanswered page, so the sitemap from the first run
            // must be gone after the second click.
            File.Delete(Path.Combine(Files, "a", "l", "p", "alpha.test", "T_alpha.test_BP_2_.txt"));
            File.WriteAllLines(Path.Combine(Files, "a", "l", "p", "alpha.test", "T_alpha.test_BP_1_.txt"), new[] { "header", PageRow(3, "/", "about.html", -1) });
            Click(dialog, "buttonSitemap");
            Assert.False(File.Exists(sitemap)); // no page answered: no sitemap
            dialog.Dispose();
        }

        [Fact]
        public void InboundLinks_CollectedFromEveryOutboundLinkFile()
        {
            Reset();
            // alpha.test links to beta.test twice and to nowhere.test once, so only the two
            // beta.test rows become inbound links.
            Write("a/l/p/alpha.test/T_alpha.test_EL_1_.txt", LinkRow(1, "http://alpha.test/", "http://beta.test/", "beta.test"),
                LinkRow(2, "http://alpha.test/", "http://nowhere.test/", "nowhere.test"), LinkRow(3, "http://alpha.test/about.html", "http://beta.test/left.html", "beta.test"));
            // This file lives in another site's folder and has another file number, so the scan
            // must walk every EL file in the tree.
            Write("g/a/m/gamma.test/T_gamma.test_EL_2_.txt", LinkRow(7, "http://gamma.test/", "http://beta.test/", "beta.test"));
            // beta.test's own file only links away from it and adds nothing.
            Write("b/e/t/beta.test/T_beta.test_EL_1_.txt", LinkRow(1, "http://beta.test/", "http://alpha.test/", "alpha.test"));
            CalculateInbound dialog = Dialog("beta.test");

            Click(dialog, "buttonStartCalculate");

            // Pump keeps the message loop turning so the scan thread's updates to the form can
            // run, and gives up after the time limit.
            Assert.True(Pump(() => !dialog._bCalculateIsRunning, 30));
            Dictionary<int, MainForm.structLinks> inbound = new Dictionary<int, MainForm.structLinks>();
            // The result is written in the target site's folder and reads back with the same
            // reader used for link files.
            MainForm.DDReadText(ref inbound, Path.Combine(Files, "b", "e", "t", "beta.test", "T_beta.test_InboundLinks.txt"));
            // Each inbound link is shown as linking site (O) and linking page (U). Sorting removes
            // any dependence on the order the files were read.
            Assert.Equal(new[] { "alpha.test|http://alpha.test/", "alpha.test|http://alpha.test/about.html", "gamma.test|http://gamma.test/" },
                inbound.Values.Select(l => l.O + "|" + l.U).OrderBy(l => l));
            Assert.Equal("Completed. Found 3 in links", Ctl<Label>(dialog, "labelWhatHappens").Text);
            Assert.True(Ctl<Button>(dialog, "buttonStartCalculate").Enabled);
            Assert.False(Ctl<Button>(dialog, "buttonStopCalculate").Enabled);

            // The count field holds "one", which cannot be read as a number, so the scan must end
            // with a message box rather than hang.
            Write("d/e/l/delta.test/T_delta.test_EL_1_.txt", "1<V>http://delta.test/<V>http://beta.test/<V>beta.test<V>20260101<V>one"); // count unreadable
            using (Dialogs dialogs = new Dialogs())
            {
                Click(dialog, "buttonStartCalculate");
                Assert.True(Pump(() => dialogs.Seen.Count == 1, 30));
                Assert.StartsWith("Messages Calculate Inbound Links|", dialogs.Seen[0]);
            }
            // The running flag is cleared even when the scan fails, so Start and Close are not
            // blocked afterwards.
            Assert.False(dialog._bCalculateIsRunning); // the scan can start again and the dialog close
            Assert.True(Pump(() => Ctl<Button>(dialog, "buttonStartCalculate").Enabled, 10)); // posted by the scan thread
            dialog.Dispose();
        }

        [Fact]
        public void InboundScan_StopEndsItEarlyAndKeepsWhatWasFound_ClosingRefusedWhileItRuns()
        {
            Reset();
            // mkfifo turns this path into a named pipe, so opening it for reading blocks the scan
            // until something writes into it. The name places it ahead of the gamma.test file.
            string first = Path.Combine(Files, "T_alpha.test_EL_1_.txt"); // read first, and held open by the test
            Process.Start("mkfifo", "\"" + first + "\"").WaitForExit();
            Write("g/a/m/gamma.test/T_gamma.test_EL_1_.txt", LinkRow(1, "http://gamma.test/", "http://beta.test/", "beta.test"));
            CalculateInbound dialog = Dialog("beta.test");
            Click(dialog, "buttonStartCalculate");
            // The label naming the pipe shows the scan is blocked on it.
            Assert.True(Pump(() => Ctl<Label>(dialog, "labelWhatHappens").Text.StartsWith("Start to read " + first), 30)); // held there

            using (Dialogs dialogs = new Dialogs())
            {
                // Close only raises the closing event. DoEvents lets that handler run and show its
                // refusal before the check.
                dialog.Close();
                Application.DoEvents();
                Assert.Equal(new[] { "Messages Calculate SItemap|Please stop the inbound calculation|ReadOnly" }, dialogs.Seen);
            }
            Assert.True(dialog.Visible);
            // Stop only asks the scan to end. The thread is still blocked on the pipe, so Start
            // stays disabled until the thread really finishes.
            Click(dialog, "buttonStopCalculate");
            Assert.False(Ctl<Button>(dialog, "buttonStartCalculate").Enabled); // no second scan before this one ends
            string links = Path.Combine(Files, "links.tmp"); // written in by another process, as Mono keeps share modes per process
            File.WriteAllText(links, "header\n" + LinkRow(1, "http://alpha.test/", "http://beta.test/", "beta.test") + "\n");
            // Writing a header and one row into the pipe releases the blocked read. The scan then
            // finishes this file and stops before the gamma.test file, so the result holds only
            // alpha.test.
            Assert.True(Process.Start("sh", "-c \"cat '" + links + "' > '" + first + "'\"").WaitForExit(30000));

            Assert.True(Pump(() => !dialog._bCalculateIsRunning && Ctl<Button>(dialog, "buttonStartCalculate").Enabled, 30));
            Assert.Equal(new[] { "alpha.test" }, Read("b/e/t/beta.test/T_beta.test_InboundLinks.txt").Select(l => Fields(l)[3]));
            // Once the scan has ended, Close goes ahead and disposes the dialog.
            dialog.Close();
            Assert.True(dialog.IsDisposed);
        }

        [Fact]
        public void EmptySiteName_AskedForByBothButtons()
        {
            Reset();
            // A name of only spaces counts as empty once trimmed.
            CalculateInbound dialog = Dialog("  ");

            using (Dialogs dialogs = new Dialogs())
            {
                Click(dialog, "buttonSitemap");
                Click(dialog, "buttonStartCalculate");
                Assert.Equal(new[] { "|Please complete the site name", "|Please complete the site name" }, dialogs.Seen);
            }
            // Neither button started anything: no scan flag is set, the button stays enabled and
            // no T_ file was created.
            Assert.False(dialog._bCalculateIsRunning);
            Assert.True(Ctl<Button>(dialog, "buttonSitemap").Enabled);
            Assert.Empty(Directory.GetFiles(Files, "T_*", SearchOption.AllDirectories));
            dialog.Dispose();
        }
    }
}
