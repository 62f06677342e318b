/*
 * Runs the version helper in a separate AppDomain for each test, since it is initialized only once
 * a process, and checks the stamps it renders. Start builds that domain and calls Initialize
 * before any Print, so each Print reads the state set from that domain's file. One test writes a
 * full version file; the other names a file that does not exist.
 */
using System;
using System.IO;
using EVVEVAN.Common.Web.Mvc.Util;
using Xunit;

namespace EVVEVAN.Common.Web.Mvc.Tests
{
    public class VersionTests
    {
        /// <summary>
        /// A site of its own, in an AppDomain of its own, as VersionHelper is initialized once a
        /// process.
        /// </summary>
        public class VersionedSite : MarshalByRefObject
        {
            public static VersionedSite Start(string versionFile)
            {
                // Naming the domain after the file and reusing the current setup information lets
                // the new domain load the test assemblies from the same application base.
                var domain = AppDomain.CreateDomain(versionFile, null, AppDomain.CurrentDomain.SetupInformation);
                // The object lives in the new domain and the caller holds only a proxy, so
                // Initialize and Print run inside that domain.
                var site = (VersionedSite)domain.CreateInstanceAndUnwrap(typeof(VersionedSite).Assembly.FullName, typeof(VersionedSite).FullName);
                site.Initialize(versionFile);
                return site;
            }

            public void Initialize(string versionFile)
            {
                VersionHelper.Initialize(versionFile, typeof(VersionHelper).Assembly);
            }

            /// <summary>
            /// Each helper result becomes a string inside the site's domain, so only strings cross
            /// back to the test; the order is version, build tag, build time, cache-busted URL.
            /// </summary>
            public string[] Print(int hashLength)
            {
                var request = new SiteRequest("Home/Index");
                var html = request.Html<object>(null);
                return new[]
                           {
                               html.PrintVersionString(hashLength).ToString(), html.PrintBuildTagString().ToString(),
                               html.PrintBuildTime(), request.Url.ContentCacheBust("~/site.css")
                           };
            }
        }

        [Fact]
        public void Version_stamp_links_to_the_branch_and_commit_of_the_version_file()
        {
            var versionFile = Path.Combine(SiteRequest.Root, "version.json");
            File.WriteAllText(versionFile, "{\"BuildTime\":\"2026-12-01T10:30:00\",\"GitSha\":\"0123456789abcdef0123456789abcdef01234567\"," +
                                           "\"Remote\":\"git@github.com:org/repo.git\",\"Branch\":\"master\"}");
            var site = VersionedSite.Start(versionFile);

            // With a hash length of 8, the commit link shows the first 8 characters of the sha,
            // 01234567, and those same 8 characters become the cache_bust value.
            var stamp = site.Print(8);

            Assert.Equal("<a href=\"http://github.com/org/repo/tree/master\">master</a>-" +
                         "<a href=\"http://github.com/org/repo/commit/0123456789abcdef0123456789abcdef01234567\">01234567</a>", stamp[0]);
            // The file holds no build number field, and the tag is expected to show 0.
            Assert.Equal("<a href=\"http://github.com/org/repo/tree/CCNet-master-Build-0\">0</a>", stamp[1]);
            Assert.Contains("2026", stamp[2]);
            Assert.Equal("/app/site.css?cache_bust=01234567", stamp[3]);
            // A hash length of 3 is expected to be rejected with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => site.Print(3));
        }

        [Fact]
        public void Without_a_version_file_the_fallback_stamp_is_printed()
        {
            // A length of 40 is asked for, yet with no file only fallback text is expected, and
            // the cache_bust value is left unchecked.
            var stamp = VersionedSite.Start(Path.Combine(SiteRequest.Root, "missing.json")).Print(40);

            Assert.Equal("localhost-no-hash", stamp[0]);
            Assert.Equal("no build tag", stamp[1]);
            Assert.StartsWith("/app/site.css?cache_bust=", stamp[3]);
        }
    }
}
