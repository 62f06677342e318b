/*
 * Holds build metadata read once from a JSON file and renders it in views: version links, a build
 * tag, the build time and cache-busting URLs. Initialize must run before any property or helper is
 * used, because each of them calls CheckInitialization and throws otherwise. If reading or parsing
 * the file fails, the build time falls back to the assembly's last write time and no repository
 * root is set, so the print helpers emit plain text instead of links. The file version always
 * comes from the assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace EVVEVAN.Common.Web.Mvc.Util
{
    public static class VersionHelper
    {
        /// <summary>
        /// Shape of the JSON build file that JavaScriptSerializer maps onto these properties.
        /// </summary>
        private class VersionModel
        {
            public DateTime BuildTime { get; set; }
            public string GitSha { get; set; }
            public string Remote { get; set; }
            public string Branch { get; set; }
        }

        private static string _gitHubRoot;
        private static string _version;
        private static bool _hasHash;
        private static string _hash;
        private static string _branch;
        private static DateTime _buildTime;
        private static string _fileVersion;

        public static bool Initialized { get; private set; }

        /// <summary>
        /// Called by every public getter and helper so that uninitialized use fails immediately.
        /// </summary>
        private static void CheckInitialization()
        {
            if (!Initialized)
                throw new Exception("AssemblyInfoHelper not Initialized");
        }

        public static string GitHubRoot
        {
            get
            {
                CheckInitialization();
                return _gitHubRoot;
            }
        }

        public static string Version
        {
            get
            {
                CheckInitialization();
                return _version;
            }
        }

        public static string Hash
        {
            get
            {
                CheckInitialization();
                return _hash;
            }
        }

        public static string Branch
        {
            get
            {
                CheckInitialization();
                return _branch;
            }
        }

        public static DateTime BuildTime
        {
            get
            {
                CheckInitialization();
                return _buildTime;
            }
        }

        public static string FileVersion
        {
            get
            {
                CheckInitialization();
                return _fileVersion;
            }
        }

        // no automatic initialization -- must be manually invoked to avoid unit test fail
        public static void Initialize(string filename, Assembly executingAssembly)
        {
            // Rejecting a second call keeps the values fixed once views have started reading them.
            if(Initialized)
                throw new Exception("Can't initialize more than once.");

            try
            {
                var jsonSerializer = new JavaScriptSerializer();

                VersionModel json;
                using (var versionFileReader = new StreamReader(filename))
                    json = jsonSerializer.Deserialize<VersionModel>(versionFileReader.ReadToEnd());

                var parsedRemote = Regex.Match(json.Remote, @".+@(?<host>.+):(?<orgAndRepo>.+/.+).git");

                _buildTime = json.BuildTime;
                _hash = json.GitSha;
                _hasHash = true;
                _branch = json.Branch;
                _gitHubRoot = new Uri(string.Format("http://{0}/{1}/", parsedRemote.Groups["host"], parsedRemote.Groups["orgAndRepo"])).ToString();
                _version = "ccnet-build";
            }
            catch (Exception)
            {
                // Any failure in reading, parsing or building the URL lands here, and _gitHubRoot
                // stays unset.
                _buildTime = new FileInfo(executingAssembly.Location).LastWriteTime;
                _hasHash = false;
                _version = "localhost-no-hash";
            }
            finally
            {
                // Runs on both paths, so initialization completes even when the JSON file is
                // missing.
                _fileVersion = FileVersionInfo.GetVersionInfo(executingAssembly.Location).FileVersion;
                Initialized = true;
            }
        }


        public static IHtmlString PrintVersionString<T>(this HtmlHelper<T> helper, int hashSubStringLength = 40)
        {
            CheckInitialization();
            // 40 is the length of a full hex commit SHA and 6 is the shortest prefix allowed.
            if(hashSubStringLength > 40 || hashSubStringLength < 6)
                throw new ArgumentOutOfRangeException("hashSubStringLength", "must be be between 6 and 40");

            if (!string.IsNullOrEmpty(_gitHubRoot))
            {
                if(_hasHash)
                {
                    // Clamps the length so that Substring stays in range when the stored hash is
                    // shorter than requested.
                    if (hashSubStringLength > _hash.Length)
                        hashSubStringLength = _hash.Length;

                    // With branch "main", a full hash and length 7, this renders a branch link
                    // "main", a dash, then a commit link whose text is the first 7 characters of
                    // the hash.
                    return helper.Raw(String.Format("<a href=\"{0}tree/{1}\">{1}</a>-<a href=\"{0}commit/{2}\">{3}</a>",
                                                    _gitHubRoot, _branch, _hash, _hash.Substring(0,hashSubStringLength)));
                }

                return helper.Raw(string.Format("<a href=\"{0}\">{1}</a>",_gitHubRoot, _version));
            }

            // Without a repository root this renders plain text, for example "localhost-no-hash".
            return helper.Raw(_version);
        }

        public static IHtmlString PrintBuildTagString<T>(this HtmlHelper<T> helper)
        {
            CheckInitialization();
            if (!string.IsNullOrEmpty(_gitHubRoot))
            {
                var parsedFileVersion = Regex.Match(_fileVersion, @"\d+.\d+.\d+.(?<tag>\d+)");

                // Only the master branch gets a link to its build tag, such as
                // "CCNet-master-Build-456".
                if (_branch == "master" && parsedFileVersion.Success)
                {
                    return helper.Raw(string.Format("<a href=\"{0}tree/CCNet-master-Build-{1}\">{1}</a>",
                                                    _gitHubRoot, parsedFileVersion.Groups["tag"]));
                }

                return helper.Raw(string.Format("<a href=\"{0}\">no build tag</a>", _gitHubRoot));
            }

            return helper.Raw("no build tag");
        }

        public static string PrintBuildTime<T>(this HtmlHelper<T> helper)
        {
            CheckInitialization();

            // Both parts are formatted using the current culture's long date and long time
            // patterns.
            return _buildTime.ToLongDateString() + " " + _buildTime.ToLongTimeString();
        }

        public static string ContentCacheBust(this UrlHelper helper, String url)
        {
            CheckInitialization();

            var contentUrl = helper.Content(url);
            // A hash starting "0123456789" gives "cache_bust=01234567"; without a hash, the build
            // time's tick count is used.
            var tag = "cache_bust=" + (_hasHash ? _hash.Substring(0, _hash.Length < 8 ? _hash.Length : 8) : _buildTime.Ticks.ToString());

            // "/Content/a.css?v=2" becomes "/Content/a.css?v=2&cache_bust=…", while a URL with no
            // query gets "?cache_bust=…".
            if (contentUrl.IndexOf("?", StringComparison.Ordinal) >= 0)
            {
                return contentUrl + "&" + tag;
            }

            return contentUrl + "?" + tag;
        }
    }
}
