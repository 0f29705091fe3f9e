/*
 * Drives the running site over HTTP like a small browser for tests. Every Get or Post goes through
 * Send, which stores the last URL, status, Location and body in shared properties. Fields, Submit
 * and Name read that last page, so they only make sense after a request. Submit scrapes the
 * current form with regexes, applies the caller's changes, adds the pressed button and posts to
 * the form's action, resolved against Url. SignIn chains these steps on login.aspx.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace Kbase.Tests;

/// <summary>A browser for the running site: keeps cookies, posts a page's form back with its hidden fields.</summary>
public class Web
{
    public const string Root = "http://127.0.0.1:8080/";
    public readonly CookieContainer Cookies = new();
    readonly HttpClient client;
    public string Url { get; private set; }
    public string Html { get; private set; }
    public HttpStatusCode Status { get; private set; }
    public string Location { get; private set; }

    public Web()
    {
        // Auto-redirect is off so that Send sees each 3xx response itself; the handler shares
        // Cookies, so cookies set by redirect responses are kept and SignedIn can read them.
        client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false }) { BaseAddress = new Uri(Root) };
    }

    async Task<string> Send(HttpRequestMessage req, bool follow)
    {
        var resp = await client.SendAsync(req);
        Url = resp.RequestMessage.RequestUri.ToString();
        Status = resp.StatusCode;
        Location = resp.Headers.Location == null ? null : new Uri(resp.RequestMessage.RequestUri, resp.Headers.Location).ToString();
        Html = await resp.Content.ReadAsStringAsync();
        // A redirect is followed by a new GET that overwrites every property; this recursion has
        // no hop limit.
        if (follow && Location != null && (int)Status >= 300 && (int)Status < 400)
            return await Get(Location);
        return Html;
    }

    public Task<string> Get(string url, bool follow = true) => Send(new HttpRequestMessage(HttpMethod.Get, url), follow);

    public Task<string> Post(string url, HttpContent content, bool follow = true) => Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = content }, follow);

    /// <summary>The page's form fields as the browser would send them (text, hidden, checked boxes, selected options).</summary>
    public Dictionary<string, string> Fields()
    {
        var f = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
        {
            string tag = m.Value, name = Attr(tag, "name"), type = (Attr(tag, "type") ?? "text").ToLower();
            if (name == null || type is "submit" or "button" or "image" or "file") continue;
            // The test is a plain substring match on the whole tag, so any attribute text
            // containing "checked" counts as checked.
            if ((type is "checkbox" or "radio") && !tag.Contains("checked")) continue;
            // A later input with the same name overwrites an earlier one, so only one value per
            // name is posted.
            f[name] = WebUtility.HtmlDecode(Attr(tag, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        foreach (Match m in Regex.Matches(Html, @"<textarea\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            f[Attr(m.Groups[1].Value, "name")] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
        foreach (Match m in Regex.Matches(Html, @"<select\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            string name = Attr(m.Groups[1].Value, "name");
            if (name == null) continue;
            var opts = Regex.Matches(m.Groups[2].Value, @"<option\b[^>]*>", RegexOptions.IgnoreCase);
            // When no option is marked selected, the first option's value is used, as a browser
            // does for a single select.
            var sel = opts.FirstOrDefault(o => o.Value.Contains("selected")) ?? opts.FirstOrDefault();
            if (sel != null) f[name] = WebUtility.HtmlDecode(Attr(sel.Value, "value"));
        }
        return f;
    }

    static string Attr(string tag, string name)
    {
        var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
        // Group 2 holds a double-quoted value and group 3 a single-quoted one; an unquoted or
        // absent attribute gives null.
        return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
    }

    /// <summary>Posts the current page's form back, pressing the named button, with some fields changed.</summary>
    public Task<string> Submit(string button, Dictionary<string, string> changes = null, bool follow = true)
    {
        var f = Fields();
        foreach (var kv in changes ?? new())
            if (kv.Value == null) f.Remove(kv.Key); else f[kv.Key] = kv.Value;
        // Fields skips submit inputs, so the pressed button is added here, with the value "x".
        if (button != null) f[button] = "x";
        // Only the first form with a double-quoted action is used; with none, action is empty and
        // the target resolves to Url itself.
        var action = Regex.Match(Html, @"<form\b[^>]*action=""([^""]*)""", RegexOptions.IgnoreCase).Groups[1].Value;
        var target = new Uri(new Uri(Url), WebUtility.HtmlDecode(action)).ToString();
        return Post(target, new FormUrlEncodedContent(f), follow);
    }

    /// <summary>Signs in through login.aspx; returns the browser.</summary>
    public static async Task<Web> SignIn(string user = "admin", string password = "admin")
    {
        var web = new Web();
        await web.Get("login.aspx");
        // follow is false, so Status and Location still describe the login response when SignIn
        // returns.
        await web.Submit("Button1", new() { ["txt_username"] = user, ["txt_pwd"] = password }, follow: false);
        return web;
    }

    public bool SignedIn => Cookies.GetCookies(new Uri(Root)).Any(c => c.Name == ".KBASEAUTH" && c.Value != "");

    /// <summary>The ASP.NET name of the control whose id ends as given.</summary>
    public string Name(string id)
    {
        // Matches a name="…" attribute or a __doPostBack(&#39;…&#39;) argument whose value ends
        // with id. For example, "Button1" could yield "ctl00$Main$Button1". When nothing matches,
        // id is returned unchanged.
        var m = Regex.Match(Html, "(?:name=\"|__doPostBack\\(&#39;)([^\"&]*" + Regex.Escape(id) + ")(?:\"|&#39;)");
        return m.Success ? m.Groups[1].Value : id;
    }
}
