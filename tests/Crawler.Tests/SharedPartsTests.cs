/*
 * Tests for the Info message window and the shared Utils helpers: dialog captions and logging, the
 * debug-gated log file, the folders built from a site name, and profiler totals. Most tests start
 * with Reset, which empties Files and turns debug off. The profiler test clears and restores its
 * own static state instead. A Dialogs instance closes modal windows on a timer and records each
 * one's caption and text.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Crawler.Tests.TestEnv;

namespace Crawler.Tests
{
    /// <summary>The shared parts: Info (job 15) and Utils (job 16) of JOBS.md.</summary>
    public class SharedPartsTests
    {
        [Fact]
        public void Info_ShowsTheMessageUnderItsCaption_LoggedWhileDebugIsOn()
        {
            Reset();
            Utils.bDebug = true;

            using (Dialogs dialogs = new Dialogs())
            {
                // The expected entries show that a true last argument makes the text box
                // read-only, and that the caption gains a Messages prefix.
                Info.Dsp("Site alpha.test failed", "Errors", null, true);
                Info.Dsp("Plain note", "Control", null, false);
                Assert.Equal(new[] { "Messages Errors|Site alpha.test failed|ReadOnly", "Messages Control|Plain note" }, dialogs.Seen);
            }
            // Closing and nulling swLog releases the file so that ReadAllLines can open it.
            Utils.swLog.Close();
            Utils.swLog = null;
            string[] log = File.ReadAllLines(Path.Combine(Files, "browseLog.txt"));
            // Dropping the first 19 characters of each line means only the caption and message,
            // joined by #, are compared.
            Assert.Equal(new[] { " # Errors#Site alpha.test failed", " # Control#Plain note" }, log.Select(l => l.Substring(19)));
        }

        [Fact]
        public void Log_WrittenOnlyWhileDebugIsOn()
        {
            Reset();
            Utils.logMsg("not kept");
            // After Reset, bDebug is false, so logMsg does not even create the file.
            Assert.False(File.Exists(Path.Combine(Files, "browseLog.txt")));

            Utils.bDebug = true;
            Utils.logMsg("kept");
            Utils.logMsg("kept too");
            // The count is read while swLog is still open, which proves each logMsg reaches the
            // disk straight away.
            Assert.Equal(2, File.ReadLines(Path.Combine(Files, "browseLog.txt")).Count()); // flushed line by line
        }

        [Fact]
        public void FolderRules_SitesSplitByTheirFirstLetters()
        {
            Reset();
            string root = Utils.sRootFolder;

            // Config resolves to the executable's folder, not to sRootFolder.
            Assert.Equal(Application.StartupPath + "\\", Utils.getFolderForFile("", "Config"));
            foreach (string kind in new[] { "Sites", "Log", "Domain", "IP" })
                Assert.Equal(root, Utils.getFolderForFile("alpha.test", kind));
            Assert.Equal(root + "_Archive\\", Utils.getFolderForFile("", "Archive"));
            // The site name is split into one folder per leading letter: abc.example.com gives
            // a\b\c, ab.com gives a\b, and x.com gives x, each followed by the full name.
            Assert.Equal(root + "a\\b\\c\\abc.example.com\\", Utils.getFolderForFile("abc.example.com", "Pages"));
            Assert.Equal(root + "a\\b\\ab.com\\", Utils.getFolderForFile("ab.com", "Links"));
            Assert.Equal(root + "x\\x.com\\", Utils.getFolderForFile("x.com", "Content"));
            // A name without a dot yields a relative path with no root.
            Assert.Equal("nodot\\", Utils.getFolderForFile("nodot", "Aggregated"));
            Assert.Equal(root + "_Errors\\", Utils.getFolderForFile("alpha.test", "Errors"));
            Assert.Equal(root, Utils.getFolderForFile("", "Pages"));

            // getFolderForFile also creates the folders it returns.
            Assert.True(Directory.Exists(Path.Combine(Files, "a", "b", "c", "abc.example.com")));
            Assert.True(Directory.Exists(Path.Combine(Files, "_Archive")));
            Assert.True(Directory.Exists(Path.Combine(Files, "_Errors")));
        }

        [Fact]
        public void Profiler_AddsUpEveryStartStopPairWhileOn()
        {
            Utils.dcProfiler.Clear();
            try
            {
                Utils.startProfiler("off");
                Assert.Empty(Utils.dcProfiler);

                Utils.isProfilingOn = true;
                for (int i = 0; i < 2; i++)
                {
                    Utils.startProfiler("browse");
                    Thread.Sleep(60);
                    Utils.stopProfiler("browse");
                }
                Utils.stopProfiler("never started");

                // Two 60 ms sleeps add up to about 120 ms. The bounds allow for timer resolution
                // and slow machines.
                Assert.InRange(Utils.dcProfiler["browse"].dTotalTime, 115, 1000);
                // Stopping a timer that was never started still creates an entry, with a zero
                // total.
                Assert.Equal("0.00", Utils.dcProfiler["never started"].getTotalDuration());
                Assert.Contains("browse:" + Utils.dcProfiler["browse"].getTotalDuration() + "\r\n", Utils.displayProfilerDurations());
            }
            finally
            {
                // Utils is static and shared by other tests, so these flags are reset even when an
                // assertion fails.
                Utils.isProfilingOn = false;
                Utils.dcProfiler.Clear();
            }
        }
    }
}
