// Loopback stand-in for the Microsoft Graph calendar and the Exchange web service: the certificate it serves HTTPS
// with, made once for 127.0.0.1, kept in this user's own data folder (readable by this user alone) and trusted for
// this user (as a developer certificate is), since the services' clients insist on HTTPS.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ExchangeCalendarServer
{
    public static class StandInCertificate
    {
        private static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ExchangeCalendarServer", "stand-in.pfx");
        private static readonly object SyncRoot = new object();

        public static X509Certificate2 LoadOrCreate()
        {
            lock (SyncRoot)
            {
                var certificate = File.Exists(FilePath) ? X509CertificateLoader.LoadPkcs12FromFile(FilePath, null) : null;
                if (certificate == null || certificate.NotAfter < DateTime.Now.AddDays(1))
                {
                    using (var key = RSA.Create(2048))
                    {
                        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                        var alternativeNames = new SubjectAlternativeNameBuilder();
                        alternativeNames.AddIpAddress(IPAddress.Loopback);
                        request.CertificateExtensions.Add(alternativeNames.Build());
                        var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
                        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                        using (var file = new FileStream(FilePath, new FileStreamOptions { Mode = FileMode.Create, Access = FileAccess.Write, UnixCreateMode = OperatingSystem.IsWindows() ? null : UnixFileMode.UserRead | UnixFileMode.UserWrite }))
                        {
                            file.Write(made.Export(X509ContentType.Pfx));
                        }
                    }

                    certificate = X509CertificateLoader.LoadPkcs12FromFile(FilePath, null);
                }

                using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadWrite);
                    if (store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count == 0)
                    {
                        // On Windows, adding a certificate to the current user's Root store asks
                        // the user to confirm in a dialog, so the first start may wait on that
                        // dialog.
                        store.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
                    }
                }

                return certificate;
            }
        }
    }
}
