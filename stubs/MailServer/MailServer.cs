// Local replacement for the bug reporter's mail server: an SMTP server on loopback (STARTTLS with a self-signed certificate that this user's store trusts, AUTH after TLS) that keeps every mail it receives as .eml files and in memory.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;

public class MailServer : IDisposable
{
    /// <summary>
    /// Every mail received, as sent (RFC 822 bytes), oldest first.
    /// </summary>
    public readonly List<byte[]> Received = new List<byte[]>();
    public readonly string Folder;

    X509Certificate2 certificate;
    CancellationTokenSource stop = new CancellationTokenSource();
    Task running;

    /// <summary>
    /// Listens on 127.0.0.1:port, with STARTTLS for the given host name and 127.0.0.1, and writes each mail to folder.
    /// </summary>
    public MailServer(string folder, int port = 587, string host = "localhost")
    {
        Folder = folder;
        Directory.CreateDirectory(folder);
        certificate = MakeCertificate(host);
        var options = new SmtpServer.SmtpServerOptionsBuilder()
            .ServerName(host)
            .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).Certificate(certificate).AllowUnsecureAuthentication(false))
            .Build();
        var services = new ServiceProvider();
        services.Add(new Store { server = this });
        services.Add(new DelegatingUserAuthenticator((user, password) => true));
        running = new SmtpServer.SmtpServer(options, services).StartAsync(stop.Token);
        if (running.IsFaulted)
            running.GetAwaiter().GetResult();
        using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
        }
    }

    static X509Certificate2 MakeCertificate(string host)
    {
        using (RSA key = RSA.Create(2048))
        {
            CertificateRequest request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(host);
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(30));
        }
    }

    // A store of its own: the session disposes a message store that is IDisposable, which would stop the server.
    class Store : MessageStore
    {
        public MailServer server;

        public override Task<SmtpResponse> SaveAsync(SmtpServer.ISessionContext context, SmtpServer.IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            server.Keep(buffer.ToArray(), transaction.From.AsAddress());
            return Task.FromResult(SmtpResponse.Ok);
        }
    }

    void Keep(byte[] mail, string from)
    {
        lock (Received)
        {
            Received.Add(mail);
            File.WriteAllBytes(Path.Combine(Folder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + Received.Count + ".eml"), mail);
        }
        Console.WriteLine("mail from " + from + " kept (" + mail.Length + " bytes)");
    }

    /// <summary>
    /// Stops listening and takes the certificate out of the trusted store again.
    /// </summary>
    public void Dispose()
    {
        stop.Cancel();
        try { running.Wait(5000); } catch (AggregateException) { }
        using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Remove(certificate);
        }
    }

    // dotnet run --project stubs/MailServer [folder] [port]: runs until Ctrl+C or SIGTERM.
    static void Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : "received-mail";
        int port = args.Length > 1 ? int.Parse(args[1]) : 587;
        using (MailServer server = new MailServer(Path.GetFullPath(folder), port))
        {
            Console.WriteLine("mail server on 127.0.0.1:" + port + " (STARTTLS for localhost), keeping mail in " + server.Folder);
            ManualResetEventSlim quit = new ManualResetEventSlim();
            using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, s => { s.Cancel = true; quit.Set(); });
            using PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, s => { s.Cancel = true; quit.Set(); });
            quit.Wait();
        }
    }
}
