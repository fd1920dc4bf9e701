/*
 * Checks the control window: what it loads at start from the config and the site list files, the
 * browse windows it numbers, how it saves the DNS fields under a lock, how sites move between
 * lists, the cycle restart, the name rules and DNS lookups. It also covers when the window refuses
 * to close or to open the sitemap dialog. ConfigOnDisk reads the saved XML back, so a test sees
 * what was written rather than what the form holds. Each test calls Reset with the config values
 * it needs, writes the list files, then starts a control window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Crawler.Tests.TestEnv;

namespace Crawler.Tests
{
    /// <summary>The control window: jobs 1, 3-6 and 8 of JOBS.md, and the site lists and config it keeps.</summary>
    public class ControlFormTests
    {
        /// <summary>
        /// Returns the single row of the Config table from XML_Config.xml, the file the form saves
        /// its settings to.
        /// </summary>
        static DataRow ConfigOnDisk()
        {
            DataSet ds = new DataSet();
            ds.ReadXml(Path.Combine(Bin, "XML_Config.xml"));
            return ds.Tables["Config"].Rows[0];
        }

        [Fact]
        public void Start_ReadsConfigAndSiteLists()
        {
            Reset(cycleNo: 3, checkDNSAtEach: 2);
            // A bare name in mixed case, an empty line and a full 10-field row. The expected keys
            // show that names are lowered and empty lines skipped, and field 4 of the full row is
            // read as H.
            Write("T_Sites.txt", "Alpha.Test", "", "beta.test<V>20240101 10:00:00<V>2<V>127.0.0.1<V>200<V>4<V>0<V>1.50<V>3<V>2");
            // A site's files sit under folders named by the first three letters of its name, here
            // a/l/p. Field 5 of this row, 7, becomes N.
            Write("a/l/p/alpha.test/LS_alpha.test_S.txt", "alpha.test<V>20240102 11:00:00<V>2<V>127.0.0.1<V>200<V>7<V>0<V>2.00<V>5<V>9");
            // Field 2 of an error row is the site's code C, here -5.
            Write("T_Sites_Errors.txt", "nowhere.test<V><V>-5");
            Write("T_Sites_NotToBrowse.txt", "blocked.test");

            ControlForm ctrl = StartControl();

            Assert.Equal("127.0.0.1", Ctl<TextBox>(ctrl, "textBoxDNSAlternate").Text);
            Assert.True(Ctl<CheckBox>(ctrl, "checkBoxOnlyAlternateDNS").Checked);
            // The DNS server label shows the first address the machine reports.
            Assert.Equal(ctrl.getFirstDNSAddress(), Ctl<Label>(ctrl, "labelDNSServer").Text);
            Assert.Equal(3, ctrl.nCycleNo);
            Assert.True(ctrl.bUseIPFromFile); // cycle 3 is not one of every 2nd, when the IPs are looked up again
            Assert.Equal(new[] { "alpha.test", "beta.test" }, ctrl.dcSites.Keys.ToArray());
            Assert.Equal(7, ctrl.dcSites["alpha.test"].N); // the site's own LS_ file has the last word
            Assert.Equal(200, ctrl.dcSites["beta.test"].H);
            Assert.Equal(-5, ctrl.dcSitesErrors["nowhere.test"].C);
            // A name under a listed domain counts as listed.
            Assert.True(ctrl.checkSiteInNotToBrowseList("www.blocked.test"));
            Assert.Empty(ctrl.dcSitesBrowsed);
            ctrl.Dispose();
        }

        [Fact]
        public void NewBrowse_OpensNumberedBrowseWindows()
        {
            Reset();
            ControlForm ctrl = StartControl();

            // Windows are numbered in the order they open, and each one is counted in
            // nTotalFormsRunning.
            MainForm first = NewBrowse(ctrl);
            MainForm second = NewBrowse(ctrl);

            Assert.Equal("Browse / 1", first.Text);
            Assert.Equal("Browse / 2", second.Text);
            Assert.True(first.Visible && second.Visible);
            Assert.Equal(2, ctrl.nTotalFormsRunning);
            ctrl.Dispose();
        }

        [Fact]
        public void DnsFields_EachChangeIsSavedIntoConfig()
        {
            Reset();
            ControlForm ctrl = StartControl();

            // Each text change writes the config at once, and the value is saved trimmed.
            Ctl<TextBox>(ctrl, "textBoxDNSAlternate").Text = " 127.0.0.53 ";
            Assert.Equal("127.0.0.53", ConfigOnDisk()["AlternateDNSServer"]);
            Ctl<CheckBox>(ctrl, "checkBoxOnlyAlternateDNS").Checked = false;
            Assert.Equal("false", ConfigOnDisk()["UseOnlyAlternateDNSServer"]);
            Ctl<TextBox>(ctrl, "textBoxDNSAlternate").Text = "";
            Assert.Equal("127.0.0.53", ConfigOnDisk()["AlternateDNSServer"]); // an empty field is not saved

            ctrl.readXMLData(); // and the program reads back what it wrote
            Assert.Equal("127.0.0.53", ctrl.sDNSAlternateServerIP);
            Assert.False(ctrl.bOnlyAlternateDNSServer);
            // Reading back also sets nMaxCycleNo from the config, which holds 10 here.
            Assert.Equal(10, ctrl.nMaxCycleNo);

            // Only one thread can hold this lock at a time, whatever the label passed. The Join
            // that times out shows the second thread waited. The later Join and the null error
            // show that it then took and released the lock itself without an exception.
            ctrl.lockMutex("SAVE DNS IP"); // a save on another thread waits for the lock
            Exception error = null;
            Thread other = new Thread(() => { try { ctrl.lockMutex("SAVE DNS OPTION"); ctrl.unlockMutex("SAVE DNS OPTION"); } catch (Exception e) { error = e; } });
            other.Start();
            Assert.False(other.Join(300));
            ctrl.unlockMutex("SAVE DNS IP");
            Assert.True(other.Join(5000));
            Assert.Null(error);
            ctrl.Dispose();
        }

        [Fact]
        public void CalculateSitemap_RefusedWhileBrowseWindowOpen_ElseOpensDialog()
        {
            Reset();
            ControlForm ctrl = StartControl();
            MainForm browse = NewBrowse(ctrl);

            using (Dialogs dialogs = new Dialogs())
            {
                // The sitemap dialog opens only when no browse window is open.
                Click(ctrl, "buttonInbound");
                Assert.Equal(new[] { "Messages Control|Please close the browse forms|ReadOnly" }, dialogs.Seen);

                browse.Close();
                dialogs.Seen.Clear();
                Click(ctrl, "buttonInbound");
                // After the browse window closes, the same click opens the dialog, which shows up
                // here by its caption.
                Assert.Equal(new[] { "Calculate Sitemap|" }, dialogs.Seen);
            }
            ctrl.Dispose();
        }

        [Fact]
        public void StopAll_EndsBrowseLoopsAndDisablesButtons()
        {
            Reset();
            Write("T_Sites.txt", "alpha.test", "beta.test");
            ControlForm ctrl = StartControl();
            MainForm browse = NewBrowse(ctrl);
            // Auto browse starts over two sites, so the loop has work left when Stop All arrives.
            Click(browse, "buttonAutoBrowse");

            // Stop All sets _bStopAll, which the browse loop reads. The loop ends with sites still
            // in the list, and both buttons stay disabled so no new window can start.
            Click(ctrl, "buttonStopAll");

            Assert.True(WaitBrowseEnd(browse, 60));
            Assert.True(ctrl._bStopAll);
            Assert.False(Ctl<Button>(ctrl, "buttonStopAll").Enabled);
            Assert.False(Ctl<Button>(ctrl, "buttonNewBrowse").Enabled);
            Assert.StartsWith("Auto browse finalized", Ctl<Label>(browse, "labelUrlBrowsed").Text);
            Assert.NotEmpty(ctrl.dcSites); // the loop ended before the list did
            ctrl.Dispose();
        }

        [Fact]
        public void SupportLink_HandsItsAddressToTheDesktopOpener()
        {
            Reset();
            string opened = Path.Combine(Files, "opened.txt");
            string browser = Path.Combine(Files, "browser.sh"); // xdg-open hands the address to $BROWSER
            // The script writes its first argument to a file, so the test can see which address
            // reached the browser.
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > \"" + opened + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + browser + "\"").WaitForExit();
            System.Environment.SetEnvironmentVariable("BROWSER", browser);
            ControlForm ctrl = StartControl();
            LinkLabel link = Ctl<LinkLabel>(ctrl, "linkLabelSupport");

            // The handler is private, so it is called by name with a click on the link's first
            // Link entry.
            Call(ctrl, "LinkLabelSupportLinkClicked", link, new LinkLabelLinkClickedEventArgs(link.Links[0]));

            Assert.True(Pump(() => File.Exists(opened) && File.ReadAllText(opened).Trim() != "", 30));
            Assert.Equal(link.Text, File.ReadAllText(opened).Trim());
            // Opening the address leaves the control window open.
            Assert.False(ctrl.IsDisposed);
            ctrl.Dispose();
        }

        [Fact]
        public void Closing_RefusedWhileBrowseWindowsOpen_ElseClosesLog()
        {
            // Debug is on, so messages are also written to browseLog.txt through Utils.swLog.
            Reset(debug: true);
            ControlForm ctrl = StartControl();
            MainForm browse = NewBrowse(ctrl);

            using (Dialogs dialogs = new Dialogs())
            {
                // Close only raises the event. DoEvents lets the handler refuse the close and show
                // its message.
                ctrl.Close();
                Application.DoEvents();
                Assert.Equal(new[] { "Messages Control|Please stop the running browse forms first|ReadOnly" }, dialogs.Seen);
            }
            Assert.True(ctrl.Visible);
            Assert.NotNull(Utils.swLog); // the message went to the log, as Debug is on

            browse.Close();
            // With no browse window left, the close goes through and closes the log writer,
            // setting swLog to null. The refusal stays in the log, with "Control#" in front of the
            // message.
            ctrl.Close();
            Application.DoEvents();

            Assert.True(ctrl.IsDisposed);
            Assert.Null(Utils.swLog);
            Assert.Contains(File.ReadAllLines(Path.Combine(Files, "browseLog.txt")), l => l.EndsWith("Control#Please stop the running browse forms first"));
        }

        [Fact]
        public void SiteLists_MovedBetweenListsAndWrittenBack()
        {
            Reset();
            Write("T_Sites.txt", "alpha.test", "beta.test", "gamma.test", "delta.test");
            Write("T_Sites_Errors.txt", "beta.test<V><V>-800");
            ControlForm ctrl = StartControl();

            // The name is trimmed and lowered before it is looked up, then moved from Sites to
            // SitesBrowsed.
            Assert.True(ctrl.moveSiteFromMainToBrowsedList(" Alpha.test ", "Sites", "SitesBrowsed"));
            Assert.True(ctrl.moveSiteFromMainToBrowsedList("beta.test", "Sites", "SitesErrors")); // replaces the old entry
            Assert.True(ctrl.moveSiteFromMainToBrowsedList("gamma.test", "Sites", "SitesBrowsedAll"));
            // gamma.test has already left Sites, so a second move finds nothing and returns false.
            Assert.False(ctrl.moveSiteFromMainToBrowsedList("gamma.test", "Sites", "SitesBrowsed"));
            Assert.True(ctrl.updateSiteListElement("delta.test", false, 4, "127.0.0.1", 200, 12, -1, 3.5, 6, 8));
            // alpha.test is no longer in the main list, so updating it there returns false.
            Assert.False(ctrl.updateSiteListElement("alpha.test", false, 4, "", -1, -1, -1, -1, -1, -1));
            // Each list is written to its own text file as <V>-separated rows.
            ctrl.writeSitesXML();

            // Only delta.test is left in the main list. The -1 passed for field 6 is written as 0,
            // and 3.5 is written as 3.50.
            Assert.Equal(new[] { "delta.test<V>" + ctrl.dcSites["delta.test"].D + "<V>4<V>127.0.0.1<V>200<V>12<V>0<V>3.50<V>6<V>8" }, Read("T_Sites.txt"));
            // The site's own LS_ file repeats its row in T_Sites.
            Assert.Equal(Read("T_Sites.txt"), Read("d/e/l/delta.test/LS_delta.test_S.txt"));
            // A site read from a bare-name line is written with an empty date and IP, -1 in fields
            // 4 and 8, and 0 or 0.00 elsewhere.
            Assert.Equal(new[] { "alpha.test<V><V>0<V><V>-1<V>0<V>0<V>0.00<V>-1<V>0" }, Read("T_Sites_Browsed.txt"));
            Assert.StartsWith("gamma.test<V>", Read("T_Sites_BrowsedAll.txt").Single());
            Assert.StartsWith("beta.test<V><V>0<V>", Read("T_Sites_Errors.txt").Single());
            ctrl.Dispose();
        }

        [Fact]
        public void NameRules_SiteNameFormatAndNotToBrowseList()
        {
            Reset();
            Write("T_Sites_NotToBrowse.txt", "blocked.test");
            ControlForm ctrl = StartControl();

            foreach (string good in new[] { "alpha.test", "a-b.c.d.test" })
                Assert.True(ctrl.checkBaseNameFormat(good), good);
            foreach (string bad in new[] { "", ".alpha.test", "alpha..test", "www.alpha.test", "alpha.test.", "a.b.c.d.test", "alpha.test/x", "al pha.test" })
                Assert.False(ctrl.checkBaseNameFormat(bad), bad);
            // The match ignores case and respects label edges: a subdomain of blocked.test counts,
            // but a name that only starts with blocked.test does not.
            Assert.True(ctrl.checkSiteInNotToBrowseList("shop.Blocked.test"));
            Assert.False(ctrl.checkSiteInNotToBrowseList("blocked.test.org"));
            ctrl.Dispose();
        }

        [Fact]
        public void CycleRestart_BringsBrowsedSitesBackUntilMaxCycle()
        {
            Reset(cycleNo: 1, maxCycleNo: 2, debug: true);
            Write("T_Sites_Browsed.txt", "alpha.test<V><V>1");
            Write("T_Sites_BrowsedAll.txt", "beta.test<V><V>1");
            Write("T_Sites_Errors.txt", "gamma.test<V><V>-800");
            ControlForm ctrl = StartControl();

            // Cycle 1 of 2 moves the sites in Browsed back to Sites, raises the cycle to 2, and
            // saves it together with a restart timestamp. BrowsedAll and Errors stay as they were,
            // and the log is moved to _Archive as browseLog_ followed by a suffix.
            Assert.True(ctrl.restartSiteListFromBrowsed(1));

            Assert.Equal(2, ctrl.nCycleNo);
            Assert.Equal("2", ConfigOnDisk()["CycleNo"]);
            Assert.NotEqual("", ConfigOnDisk()["CycleRestartTimeStamp"]);
            Assert.Equal(new[] { "alpha.test" }, ctrl.dcSites.Keys.ToArray());
            Assert.Empty(ctrl.dcSitesBrowsed);
            Assert.Equal(new[] { "beta.test" }, ctrl.dcSitesBrowsedAll.Keys.ToArray());
            Assert.Equal(new[] { "gamma.test" }, ctrl.dcSitesErrors.Keys.ToArray());
            Assert.Contains(Directory.GetFiles(Path.Combine(Files, "_Archive")), f => Path.GetFileName(f).StartsWith("browseLog_"));
            Assert.False(ctrl._bStopAll);

            Thread.Sleep(1000); // the log's archive is named by the second
            Assert.True(ctrl.restartSiteListFromBrowsed(1)); // cycle 2 was the last: every site back for cycle 0, then the end
            Assert.Equal(0, ctrl.nCycleNo);
            Assert.True(ctrl._bStopAll);
            Assert.Equal("0", ConfigOnDisk()["CycleNo"]);
            // In the final round, the sites from both Browsed and BrowsedAll return to T_Sites
            // with their code, field 2, reset to 0. The error site is not brought back.
            Assert.Equal(new[] { "alpha.test<V>0", "beta.test<V>0" }, Read("T_Sites.txt").Select(l => Fields(l)[0] + "<V>" + Fields(l)[2]).OrderBy(l => l));
            Assert.Empty(ctrl.dcSitesBrowsedAll);
            ctrl.Dispose();
        }

        [Fact]
        public void DnsQuery_AnswerParsedToAddress_NoAnswerToMinusOne()
        {
            Reset();
            ControlForm ctrl = StartControl();

            Assert.Equal("127.0.0.1", ctrl.getIPAddressBySocketAll("alpha.test", 1, "127.0.0.1", 0));
            Assert.Equal("-1", ctrl.getIPAddressBySocketAll("nowhere.test", 1, "127.0.0.1", 0));
            // A server given by name rather than by address also gives "-1".
            Assert.Equal("-1", ctrl.getIPAddressBySocketAll("alpha.test", 1, "dns.local", 0));
            Assert.Equal("127.0.0.1", ctrl.getIPAddressForDomain("beta.test", "beta.test", 1)); // Only Alternate: asks 127.0.0.1

            Ctl<CheckBox>(ctrl, "checkBoxOnlyAlternateDNS").Checked = false;
            ctrl.sDNSServerIP = "127.0.0.2"; // the machine's server gives no answer: the alternate is asked
            Assert.Equal("127.0.0.1", ctrl.getIPAddress("alpha.test", 1));
            ctrl.Dispose();
        }
    }
}
