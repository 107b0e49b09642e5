/*
 * Acts as a browser user of the running site. Get fetches a page, Post sends that page's own form
 * back with one button pressed, and Html, Rows, Value, Text and Alerts read the last response with
 * regular expressions. Each new Site reloads db/data.sql, and tests run one at a time because they
 * share one database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A user of the running site (nginx, fastcgi-mono-server4, PostgreSQL): gets a page, posts its form back
/// with a button pressed, and reads the database. Each test starts from the sample data.
/// </summary>
public class Site
{
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../"));
    static readonly Uri Base = new Uri(Environment.GetEnvironmentVariable("ACT_URL") ?? "http://127.0.0.1:8086/FrmactEstimateAudit_actPay/Default.aspx");
    /// <summary>
    /// The connection string named DB in the web app's web.config, so tests read the database the
    /// site writes.
    /// </summary>
    static readonly string Db = XDocument.Load(Root + "src/WebModule/UI/actEstimateAudit.Web/web.config")
        .Descendants("add").First(e => e.Attribute("name")?.Value == "DB").Attribute("connectionString").Value;

    readonly HttpClient http = new HttpClient();
    Uri url;
    public string Html;
    public HttpResponseMessage Response;

    public Site() { Sql(File.ReadAllText(Root + "db/data.sql")); }

    public static object Sql(string sql)
    {
        using (var conn = new NpgsqlConnection(Db))
        {
            conn.Open();
            return new NpgsqlCommand(sql, conn).ExecuteScalar();
        }
    }

    public Site Get(string relative)
    {
        url = new Uri(Base, relative);
        return Send(http.GetAsync(url).Result);
    }

    /// <summary>Posts the form back: its inputs as rendered, changed by name=value pairs, with the button pressed.</summary>
    public Site Post(string button, params string[] changes)
    {
        var form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
        {
            string name = Attr(m.Value, "name");
            // Submit buttons and disabled inputs are left out, so only the pressed button is
            // posted.
            if (name != null && Attr(m.Value, "type") != "submit" && Attr(m.Value, "disabled") == null)
                form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
        }
        foreach (string c in changes)
            form[form.Keys.FirstOrDefault(k => k.EndsWith(c.Split('=')[0])) ?? c.Split('=')[0]] = c.Substring(c.IndexOf('=') + 1);
        form[button] = button;
        return Send(http.PostAsync(url, new FormUrlEncodedContent(form)).Result);
    }

    Site Send(HttpResponseMessage response)
    {
        Response = response;
        // The body is kept before the status check, so a failing test still has the page.
        Html = response.Content.ReadAsStringAsync().Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return this;
    }

    static string Attr(string tag, string name)
    {
        // Only double-quoted attributes preceded by a space are found; null means the attribute is
        // absent.
        var m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    /// <summary>
    /// Null when the input is missing or has no value attribute.
    /// </summary>
    public string Value(string id) { return Attr(Regex.Match(Html, "<input[^>]*id=\"" + id + "\"[^>]*>").Value, "value"); }

    public string[] Alerts { get { return Regex.Matches(Html, @"alert\(""(.*?)""\);").Cast<Match>().Select(m => m.Groups[1].Value).ToArray(); } }

    /// <summary>The list's rows (their Keys JSON), or the editor's lines as "KeyArray|paid|audited".</summary>
    public string[] Rows
    {
        get
        {
            // Either a list row's HTML-decoded data-keys JSON, or an editor line whose first cell
            // starts with 115: and is followed by two cells, joined as key|paid|audited.
            return Regex.Matches(Html, "data-keys='([^']*)'|<td>(115:[^<]*)</td><td>([^<]*)</td><td>([^<]*)</td>").Cast<Match>()
                .Select(m => m.Groups[1].Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : m.Groups[2].Value + "|" + m.Groups[3].Value + "|" + m.Groups[4].Value).ToArray();
        }
    }

    /// <summary>
    /// Returns the text of an element whose id ends with the given id, or an empty string when none
    /// matches.
    /// </summary>
    public string Text(string id) { return Regex.Match(Html, "id=\"[^\"]*" + id + "\">([^<]*)<").Groups[1].Value; }
}
