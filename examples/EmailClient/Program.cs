// Example of 001_EmailClient: sends one message (To, Cc, Bcc, an HTML body, an attachment) through
// GmailClient and through OutlookClient, and prints what each returns. Run it with the cloud
// stand-in's environment (stubs/CloudStandIn/start.sh, sourced), which routes both to 127.0.0.1.
// Argument: the Google service-account JSON (default: $GOOGLE_SERVICE_ACCOUNT_JSON).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EmailClient;

static class Program
{
    static int Main(string[] args)
    {
        string keyFile = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GOOGLE_SERVICE_ACCOUNT_JSON");
        var attachment = new Attachment("notes.txt", "text/plain", "notes", Encoding.UTF8.GetBytes("attached text"), false);
        Email NewEmail() => new Email("sender@example.com",
            new List<string> { "to@example.com" },
            "Example message ",
            new List<string> { "<html><body><p>Hello from the <b>example</b>.</p></body></html>" },
            new List<string> { "cc@example.com" },
            new List<string> { "bcc@example.com" },
            new List<Attachment> { attachment },
            new Dictionary<string, string>());

        var gmail = new GmailClient();
        gmail.InitCredentials("example", "sender@example.com", File.ReadAllText(keyFile));
        Console.WriteLine("Gmail connect: " + gmail.Connect());
        Console.WriteLine("Gmail send: " + gmail.SendEmail(NewEmail()));

        var outlook = new OutlookClient();
        outlook.InitCredentials("example-tenant", "example-client", "example-secret", "sender@example.com");
        Console.WriteLine("Outlook connect: " + outlook.Connect());
        Email email = NewEmail();
        Console.WriteLine("Outlook send: " + outlook.SendEmail(ref email));
        return 0;
    }
}
