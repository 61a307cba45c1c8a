using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using EmailClient;
using Newtonsoft.Json.Linq;
using Xunit;

// Needs the cloud stand-in running with its environment exported (stubs/CloudStandIn/start.sh, sourced by tests/run.sh).
public class EmailClientJobs
{
    static readonly byte[] Pdf = { 0x25, 0x50, 0x44, 0x46, 0xFF, 0x00, 0xFE };

    static Email NewEmail(string subject, string body, params EmailClient.Attachment[] attachments) =>
        new Email("sender@example.com", new List<string> { "to1@example.com", "to2@example.com" }, " " + subject + " ",
            new List<string> { body }, new List<string> { "cc@example.com" }, new List<string> { "bcc@example.com" },
            attachments.ToList(), new Dictionary<string, string>());

    // The file of the mail drop that holds the unique subject.
    static string Received(string pattern, string subject) =>
        File.ReadAllText(Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("CLOUD_STANDIN_DIR"), "mail"), pattern)
            .Single(f => File.ReadAllText(f).Contains(subject)));

    static GmailClient Gmail()
    {
        var gmail = new GmailClient();
        gmail.InitCredentials("user", "sender@example.com", File.ReadAllText(Environment.GetEnvironmentVariable("GOOGLE_SERVICE_ACCOUNT_JSON")));
        Assert.True(gmail.Connect());
        return gmail;
    }

    static OutlookClient Outlook()
    {
        var outlook = new OutlookClient();
        outlook.InitCredentials("standin-tenant", "standin-client", "secret", "sender@example.com");
        Assert.True(outlook.Connect());
        return outlook;
    }

    [Fact]
    public void Gmail_sends_the_RFC2822_message_base64url_encoded()
    {
        string subject = "Gmail " + Guid.NewGuid();
        Assert.True(Gmail().SendEmail(NewEmail(subject, "<html><body><p>Report attached.</p></body></html>",
            new EmailClient.Attachment("report.pdf", "application/pdf", null, Pdf, false))));

        // The stand-in takes only URL-safe base64 without padding: this text would need both '+' or '/' and '='.
        string eml = Received("gmail-*.eml", subject);
        Assert.NotEqual(0, Encoding.UTF8.GetByteCount(eml) % 3);
        Assert.Matches("[+/]", Convert.ToBase64String(Encoding.UTF8.GetBytes(eml)));

        string boundary = Regex.Match(eml, "Content-Type: multipart/mixed; boundary=(.+)\n").Groups[1].Value;
        Assert.Equal(new[] { "To: to1@example.com, to2@example.com", "Cc: cc@example.com", "Bcc: bcc@example.com",
            "Sender: sender@example.com", "From: sender@example.com", "MIME-Version: 1.0", "Subject: " + subject,
            "Content-Type: multipart/mixed; boundary=" + boundary, "", "--" + boundary, "Content-Type: text/html; charset=utf-8", "",
            "<html><body><p>Report attached.</p></body></html>", "--" + boundary,
            "Content-Type: application/pdf; name=report.pdf", "Content-Disposition: attachment",
            "Content-Transfer-Encoding: Base64", "", Convert.ToBase64String(Pdf), "--" + boundary + "--", "" },
            eml.Split('\n').Skip(1));
    }

    [Fact]
    public void Outlook_posts_the_Graph_message_with_inline_attachments()
    {
        string subject = "Graph " + Guid.NewGuid();
        Email email = NewEmail(subject, "<html><body><img src=\"cid:logo\"/></body></html>",
            new EmailClient.Attachment("logo.png", "image/png", "logo", Pdf, true),
            new EmailClient.Attachment("report.pdf", "application/pdf", null, Pdf, false));
        email.Headers.Add("X-Job-Id", "42");
        Assert.True(Outlook().SendEmail(ref email));

        JObject sent = JObject.Parse(Received("graph-*.json", subject));
        JToken message = sent["message"];
        Assert.Equal("sender@example.com", (string)sent["user"]);
        Assert.Equal("sender@example.com", (string)message["from"]["emailAddress"]["address"]);
        Assert.Equal(subject, (string)message["subject"]);
        Assert.Equal("html", (string)message["body"]["contentType"]);
        Assert.Equal(new[] { "to1@example.com", "to2@example.com" }, message["toRecipients"].Select(r => (string)r["emailAddress"]["address"]));
        Assert.Equal("cc@example.com", (string)message["ccRecipients"].Single()["emailAddress"]["address"]);
        Assert.Equal("bcc@example.com", (string)message["bccRecipients"].Single()["emailAddress"]["address"]);
        JToken[] attachments = message["attachments"].ToArray();
        Assert.Equal(new[] { "#microsoft.graph.fileAttachment", "logo.png", "image/png", "logo", "True", Convert.ToBase64String(Pdf) },
            new[] { "@odata.type", "name", "contentType", "contentId", "isInline", "contentBytes" }.Select(k => (string)attachments[0][k]));
        Assert.Equal(new[] { "report.pdf", null, "False" }, new[] { "name", "contentId", "isInline" }.Select(k => (string)attachments[1][k]));
        Assert.Equal(new[] { "X-Job-Id", "42" }, new[] { "name", "value" }.Select(k => (string)message["internetMessageHeaders"].Single()[k]));
    }

    [Fact]
    public void An_email_without_message_text_fails_in_both_clients()
    {
        Email email = NewEmail("empty", "x");
        email.Message.Clear();
        Assert.Throws<ArgumentOutOfRangeException>(() => Gmail().SendEmail(email));
        Assert.Throws<ArgumentOutOfRangeException>(() => Outlook().SendEmail(ref email));
    }
}

public class EmailClientRules
{
    [Fact]
    public void Html_is_detected_only_by_an_html_element_pair()
    {
        Assert.True("<html><body>x</body></html>".IsHTML());
        Assert.True("<html>\n<p>two\nlines</p>\n</html>".IsHTML());
        Assert.True("<HTML lang=\"en\"><body>x</body></HTML>".IsHTML());
        Assert.False("<p>a fragment</p>".IsHTML());
        Assert.False("plain text".IsHTML());
    }

    [Fact]
    public void Rfc2822_text_has_the_headers_and_no_boundary_without_attachments()
    {
        var mail = new MailMessage { Subject = "Hi", Body = "plain body", From = new MailAddress("from@example.com"), Sender = new MailAddress("sender@example.com") };
        mail.To.Add("a@example.com");
        mail.To.Add("b@example.com");
        mail.CC.Add("c@example.com");
        mail.Bcc.Add("d@example.com");

        string[] lines = mail.ToRfc2822String().Split('\n');
        Assert.Matches(@"^Date: [A-Z][a-z]{2}, \d\d [A-Z][a-z]{2} \d{4} \d\d:\d\d:\d\d [+-]\d{4}$", lines[0]);
        Assert.Equal(new[] { "To: a@example.com, b@example.com", "Cc: c@example.com", "Bcc: d@example.com",
            "Sender: sender@example.com", "From: from@example.com", "MIME-Version: 1.0", "Subject: Hi",
            "Content-Type: text/plain; charset=utf-8", "", "plain body", "" }, lines.Skip(1));
    }
}
