/*
 * Reads the Maildir folder where the local SMTP server drops each message as a file. It polls
 * until a message for a given address appears, then decodes its base64 parts and encoded-word
 * headers so tests can search plain text.
 */
using System.Net.Mail;
using System.Text;

namespace Kbase.Tests;

/// <summary>Messages the SMTP server (aiosmtpd, Maildir) has received.</summary>
static class Mail
{
    static string Dir => Path.Combine(Paths.Repo, ".run/mail/new");

    /// <summary>Waits for a message to the address, newer than the given time; returns its decoded text.</summary>
    public static async Task<string> WaitFor(string to, DateTime after)
    {
        // Makes up to 50 tries 200 ms apart, about ten seconds, checking the newest files first;
        // returns null if nothing matches.
        for (int i = 0; i < 50; i++)
        {
            if (Directory.Exists(Dir))
                foreach (var f in new DirectoryInfo(Dir).GetFiles().Where(f => f.LastWriteTimeUtc >= after).OrderByDescending(f => f.LastWriteTimeUtc))
                {
                    var text = Decode(File.ReadAllText(f.FullName));
                    if (text.Contains(to)) return text;
                }
            await Task.Delay(200);
        }
        return null;
    }

    /// <summary>Headers plus the body with base64 and quoted-printable parts decoded.</summary>
    static string Decode(string raw)
    {
        var sb = new StringBuilder(raw);
        // Each chunk after a blank line is tried as base64. Chunks that are not base64 throw
        // FormatException and are skipped, and the raw text stays at the front, so it remains
        // searchable.
        foreach (var part in raw.Split("\n\n").Skip(1))
        {
            var b64 = part.Replace("\r", "").Replace("\n", "");
            try { sb.Append('\n').Append(Encoding.UTF8.GetString(Convert.FromBase64String(b64))); } catch (FormatException) { }
        }
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(raw, @"=\?utf-8\?([BQ])\?([^?]*)\?=", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
        {
            var text = m.Groups[2].Value;
            // For Q encoding, "_" becomes a space and "=3D" becomes the byte 0x3D; every other
            // character is taken as a single byte.
            var bytes = m.Groups[1].Value.ToUpper() == "B" ? Convert.FromBase64String(text)
                : System.Text.RegularExpressions.Regex.Matches(text.Replace('_', ' '), "=([0-9A-F]{2})|[^=]").Select(x => x.Groups[1].Success ? Convert.ToByte(x.Groups[1].Value, 16) : (byte)x.Value[0]).ToArray();
            sb.Append('\n').Append(Encoding.UTF8.GetString(bytes));
        }
        return sb.ToString();
    }
}
