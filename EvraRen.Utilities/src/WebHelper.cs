using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Reads folders of a web server through their directory listings (the HTML index pages that
    /// e.g. nginx's or Apache's autoindex write).
    /// </summary>
    public static class WebHelper
    {
        // A link, then the text up to the next link: the listing's row for that entry.
        private static readonly Regex EntryPattern = new Regex("<a\\s+href=\"(?<href>[^\"]*)\"[^>]*>.*?</a>(?<row>.*?)(?=<a\\s|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        // nginx writes "05-Mar-2024 10:12", Apache "2024-03-05 10:12".
        private static readonly Regex DatePattern = new Regex("\\d{2}-[A-Za-z]{3}-\\d{4} \\d{2}:\\d{2}(:\\d{2})?|\\d{4}-\\d{2}-\\d{2} \\d{2}:\\d{2}(:\\d{2})?");
        private static readonly string[] DateFormats = { "dd-MMM-yyyy HH:mm", "dd-MMM-yyyy HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss" };

        /// <summary>
        /// The body of an HTTP GET of the address.
        /// </summary>
        /// <exception cref="WebException">The server cannot be reached or answers with an error.</exception>
        public static string GetResponse(Uri uri)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(uri);
            }
        }

        /// <summary>
        /// Parses a directory listing. A link ending in "/" is a subfolder, any other is a file
        /// whose time is the first date in its row, read as UTC (nginx's default) and given in
        /// local time; a file row without a date is no entry. Links out of the folder ("../",
        /// absolute paths, other hosts) and the column-sorting links ("?C=N;O=D") are skipped.
        /// Names are unescaped ("%20" becomes a space).
        /// </summary>
        public static WebFolder GetFolderContent(string listing)
        {
            var folder = new WebFolder();
            foreach (Match entry in EntryPattern.Matches(listing))
            {
                var href = WebUtility.HtmlDecode(entry.Groups["href"].Value);
                if (href.Length == 0 || href.StartsWith("?") || href.StartsWith("/") || href.StartsWith("./") || href.StartsWith("../") || href.Contains(":"))
                    continue;

                var name = Uri.UnescapeDataString(href);
                if (name.EndsWith("/"))
                {
                    folder.AddSubfolder(name.TrimEnd('/'));
                    continue;
                }

                var date = DatePattern.Match(Regex.Replace(entry.Groups["row"].Value, "<[^>]*>", " "));
                if (date.Success)
                {
                    var time = DateTime.ParseExact(date.Value, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                    folder.AddFile(name, time);
                }
            }
            return folder;
        }
    }
}
