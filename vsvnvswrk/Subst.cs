using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PriveLix.Worker
{
    /// <summary>
    /// Keyword and end-of-line translation as Subversion does it for svn:keywords and svn:eol-style
    /// (svn_subst): "$Rev$" expands to "$Rev: 12 $" and contracts back to "$Rev$".
    /// </summary>
    static class Subst
    {
        // Each keyword of svn:keywords stands for all of its names.
        static readonly string[][] aliases =
        {
            new[] { "LastChangedRevision", "Revision", "Rev" },
            new[] { "LastChangedDate", "Date" },
            new[] { "LastChangedBy", "Author" },
            new[] { "HeadURL", "URL" },
            new[] { "Id" },
            new[] { "Header" },
        };

        /// <summary>The keyword names a svn:keywords value turns on, with every alias of each.</summary>
        public static List<string> Names(string prop)
        {
            var names = new List<string>();
            foreach (var word in (prop ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = word.IndexOf('=');
                var set = eq > 0 ? new[] { word.Substring(0, eq) }
                    : aliases.FirstOrDefault(a => a.Take(a.Length - 1).Contains(word) || string.Equals(a.Last(), word, StringComparison.OrdinalIgnoreCase));
                if (set != null)
                    names.AddRange(set.Where(n => !names.Contains(n)));
            }
            return names;
        }

        /// <summary>The expanded value of each keyword svn:keywords turns on for a file, from its svn info entry.</summary>
        public static Dictionary<string, string> Values(string prop, XElement info)
        {
            var commit = info.Element("commit");
            string rev = (string)commit?.Attribute("revision") ?? "";
            string author = (string)commit?.Element("author") ?? "";
            string url = (string)info.Element("url") ?? "";
            DateTime? date = (DateTime?)commit?.Element("date");
            string longDate = "";
            if (date != null)
            {
                var local = date.Value.ToLocalTime();
                var offset = TimeZoneInfo.Local.GetUtcOffset(local);
                longDate = local.ToString("yyyy-MM-dd HH:mm:ss ") + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm") + local.ToString(" (ddd, dd MMM yyyy)");
            }
            string shortDate = date == null ? "" : date.Value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ssZ");
            var values = new Dictionary<string, string>();
            foreach (var name in Names(prop))
            {
                switch (name)
                {
                    case "LastChangedRevision": case "Revision": case "Rev": values[name] = rev; break;
                    case "LastChangedDate": case "Date": values[name] = longDate; break;
                    case "LastChangedBy": case "Author": values[name] = author; break;
                    case "HeadURL": case "URL": values[name] = url; break;
                    case "Id": values[name] = string.Join(" ", Uri.UnescapeDataString(url.Substring(url.LastIndexOf('/') + 1)), rev, shortDate, author); break;
                    case "Header": values[name] = string.Join(" ", url, rev, shortDate, author); break;
                    default:
                        var custom = prop.Split(' ').First(w => w.StartsWith(name + "="));
                        values[name] = custom.Substring(name.Length + 1).Replace("%r", rev).Replace("%a", author).Replace("%d", shortDate)
                            .Replace("%D", longDate).Replace("%u", url).Replace("%b", Path.GetFileName(url)).Replace("%%", "%");
                        break;
                }
            }
            return values;
        }

        /// <summary>
        /// Translates one line: with expand, "$Kw$" and "$Kw: old $" become "$Kw: value $"; without,
        /// they contract to "$Kw$". A given eol replaces every line ending.
        /// </summary>
        public static string Translate(string line, bool expand, string eol, Dictionary<string, string> keywords)
        {
            if (keywords != null && keywords.Count > 0)
                line = Regex.Replace(line, @"\$([^$:\s]+)(\$|::? [^$\r\n]*\$)", m =>
                {
                    string name = m.Groups[1].Value, value;
                    if (!keywords.TryGetValue(name, out value) || (m.Groups[2].Value != "$" && !m.Groups[2].Value.EndsWith(" $") && !m.Groups[2].Value.EndsWith("#$")))
                        return m.Value;
                    return expand && value != null ? "$" + name + ": " + value + " $" : "$" + name + "$";
                });
            return eol == null ? line : Regex.Replace(line, "\r\n|\n|\r", eol);
        }
    }
}
