/*
 * Starts the built program under mono with -A in a temporary folder, and follows its log until
 * browse window 1 reports that auto browse has finished. It then checks the site lists, the
 * config's cycle number, and the page, index and link files left for alpha.test and beta.test.
 * Lines reads with FileShare.ReadWrite, so files the running program still holds open can be read,
 * and returns an empty array when a file is missing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static Crawler.Tests.TestEnv;

namespace Crawler.Tests
{
    /// <summary>
    /// Jobs 2 and 9 of JOBS.md as a user runs them: the built Crawler.exe started with -A in a folder
    /// of its own, crawling the sample sites that the stand-ins (stubs/start.sh) serve.
    /// </summary>
    public class CrawlTests
    {
        [Fact]
        public void DashA_BrowsesAtOnceAndCrawlsSampleSitesUntilMaxCycle()
        {
            string dir = Path.Combine(Path.GetTempPath(), "crawler-" + Guid.NewGuid().ToString("N"));
            string files = Path.Combine(dir, "Files");
            Directory.CreateDirectory(files);
            // Copies the program's exe and config, the System.* assemblies and libwininet.so, so
            // the program runs from the temporary folder.
            foreach (string f in Directory.GetFiles(Bin).Where(f => Path.GetFileName(f).StartsWith("Crawler.exe")
                     || Path.GetFileName(f).StartsWith("System.") || Path.GetFileName(f) == "libwininet.so"))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            WriteConfig(dir, 1, 8, 1, 1000, true);
            // The first line is a header. Four sites follow: two that answer, one whose "/"
            // answers 404 and one with no DNS answer.
            File.WriteAllLines(Path.Combine(files, "T_Sites.txt"), new[] { "header", "alpha.test", "beta.test", "gamma.test", "nowhere.test" });
            string log = Path.Combine(files, "browseLog.txt");

            ProcessStartInfo start = new ProcessStartInfo("mono", "Crawler.exe -A") { WorkingDirectory = dir, UseShellExecute = false };
            // MONO_IOMAP=all lets Mono resolve paths regardless of case and of backslashes.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process crawler = Process.Start(start);
            bool finished = false;
            try
            {
                // The log is checked every 200 ms for at most 1200 rounds, about four minutes, and
                // the loop stops early if the process exits.
                for (int i = 0; i < 1200 && !finished && !crawler.HasExited; i++)
                {
                    Thread.Sleep(200);
                    // The log line names the browse window as "# 1#".
                    finished = Lines(log).Any(l => l.Contains("# 1#Auto browse finalized"));
                }
            }
            finally
            {
                // A program still running is killed before its files are checked and the folder
                // deleted.
                if (!crawler.HasExited) crawler.Kill();
                crawler.WaitForExit();
            }
            Assert.True(finished, "no \"Auto browse finalized\" from browse window 1");

            string[] errors = Lines(Path.Combine(files, "T_Sites_Errors.txt"));
            Assert.Contains(errors, l => l.StartsWith("nowhere.test<V>") && Fields(l)[2] == "-5"); // no DNS answer
            Assert.Contains(errors, l => l.StartsWith("gamma.test<V>") && Fields(l)[2] == "-800"); // "/" answers 404
            // After the last cycle, the sites that were browsed without error are back in T_Sites,
            // under the header, for cycle 0.
            Assert.Equal(new[] { "alpha.test", "beta.test" }, Lines(Path.Combine(files, "T_Sites.txt")).Skip(1).Select(l => Fields(l)[0]).OrderBy(s => s)); // back for cycle 0
            Assert.Contains("<CycleNo>0</CycleNo>", File.ReadAllText(Path.Combine(dir, "XML_Config.xml")));

            string alpha = Path.Combine(files, "a", "l", "p", "alpha.test");
            string[][] pages = Lines(Path.Combine(alpha, "T_alpha.test_BP_1_.txt")).Skip(1).Select(Fields).ToArray();
            // Each page is found by folder plus page, fields 6 and 7. Field 3 is the browsed flag
            // and field 10 the response code.
            Func<string, string[]> page = path => pages.Single(p => p[6] + p[7] == path);
            Assert.Equal("200", page("/")[10]);
            Assert.Equal("200", page("/robots.txt")[10]);
            Assert.Equal("301", page("/old.html")[10]);
            Assert.Equal(new[] { "http://alpha.test/new.html", "/old.html" }, page("/new.html").Skip(4).Take(2)); // the redirect's target
            // A page the robots rules forbid is recorded as browsed, with code -1 and False in
            // field 15.
            Assert.Equal(new[] { "True", "-1", "False" }, new[] { page("/private/secret.html")[3], page("/private/secret.html")[10], page("/private/secret.html")[15] });
            // A 404 is stored as its negative.
            Assert.Equal("-404", page("/missing.html")[10]);
            Assert.Equal("200", page("/chunked.html")[10]);
            Assert.Equal("False", page("/frame.html")[3]); // found in an iframe, left for a later cycle
            Assert.Equal("/docs/", page("/docs/part2.html")[6]);
            // Hidden links, images and https links never become page rows.
            Assert.DoesNotContain(pages, p => p[7] == "hidden.html" || p[7] == "logo.jpg" || p[4].StartsWith("https"));
            // The index holds one 40-character line for each page row.
            Assert.Equal(pages.Length, Lines(Path.Combine(alpha, "T_alpha.test_IX_1_.txt")).Count(l => l.Length == 40));
            string[] links = Lines(Path.Combine(alpha, "T_alpha.test_EL_1_.txt"));
            Assert.Contains(links, l => l.Contains("<V>http://nowhere.test/<V>nowhere.test<V>"));
            Assert.Contains(links, l => l.Contains("<V>http://beta.test/left.html<V>beta.test<V>"));
            // beta.test's pages appear in the order they were browsed: robots.txt first, then "/",
            // then the two pages it links to.
            Assert.Equal(new[] { "/robots.txt", "/", "/left.html", "/right.html" },
                Lines(Path.Combine(files, "b", "e", "t", "beta.test", "T_beta.test_BP_1_.txt")).Skip(1).Select(l => Fields(l)[6] + Fields(l)[7]));
            Directory.Delete(dir, true);
        }

        static string[] Lines(string path)
        {
            if (!File.Exists(path)) return new string[0];
            // RemoveEmptyEntries drops blank lines, so a trailing newline adds no row.
            using (StreamReader r = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return r.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
