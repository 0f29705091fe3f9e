// Stand-in for Exchange Web Services: accepts the CreateItem (send mail) SOAP request from the configured account only
// (Basic authentication, DOMAIN\user or user) and keeps each message as an XML file in the given folder.
// Usage: EwsStandIn <port> <folder> <user> <password> <domain>
using System.Net;
using System.Text;
using System.Xml.Linq;

// Unlike Exchange, this keeps every message whatever its MessageDisposition, so SaveOnly drafts
// are stored like sent mail.
var (port, folder, user, password, domain) = (args[0], args[1], args[2], args[3], args[4]);
Directory.CreateDirectory(folder);
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"EWS stand-in on 127.0.0.1:{port}, messages in {folder}");
XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", m = "http://schemas.microsoft.com/exchange/services/2006/messages",
    t = "http://schemas.microsoft.com/exchange/services/2006/types";
while (true)
{
    var ctx = listener.GetContext();
    var res = ctx.Response;
    string auth = ctx.Request.Headers["Authorization"] ?? "";
    string given = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth[6..])) : "";
    if (given != $"{domain}\\{user}:{password}" && given != $"{user}:{password}")
    {
        res.StatusCode = 401;
        res.AddHeader("WWW-Authenticate", "Basic realm=\"EWS\"");
        res.Close();
        continue;
    }
    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
    string reply;
    try
    {
        // Single() makes a request with more than one Message fail with an error reply, where
        // Exchange creates every item listed under Items.
        var message = XDocument.Parse(body).Descendants(m + "CreateItem").Descendants(t + "Message").Single();
        var kept = new XElement("message",
            new XElement("from", (string)message.Element(t + "From")?.Descendants(t + "EmailAddress").FirstOrDefault()),
            new XElement("to", message.Element(t + "ToRecipients").Descendants(t + "EmailAddress").Select(e => (string)e).ToArray()),
            new XElement("subject", (string)message.Element(t + "Subject")),
            new XElement("body", (string)message.Element(t + "Body")));
        kept.Save(Path.Combine(folder, DateTime.UtcNow.Ticks + ".xml"));
        reply = "<m:CreateItemResponseMessage ResponseClass=\"Success\"><m:ResponseCode>NoError</m:ResponseCode><m:Items /></m:CreateItemResponseMessage>";
    }
    catch (Exception e) when (e is System.Xml.XmlException or InvalidOperationException or NullReferenceException)
    {
        reply = "<m:CreateItemResponseMessage ResponseClass=\"Error\"><m:MessageText>" + System.Security.SecurityElement.Escape(e.Message) + "</m:MessageText><m:ResponseCode>ErrorInvalidRequest</m:ResponseCode></m:CreateItemResponseMessage>";
    }
    var xml = Encoding.UTF8.GetBytes($"<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"{soap}\"><s:Body><m:CreateItemResponse xmlns:m=\"{m}\" xmlns:t=\"{t}\"><m:ResponseMessages>{reply}</m:ResponseMessages></m:CreateItemResponse></s:Body></s:Envelope>");
    res.ContentType = "text/xml; charset=utf-8";
    res.OutputStream.Write(xml);
    res.Close();
}
