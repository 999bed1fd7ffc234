/*
 * Installs a process-wide server certificate validation callback. It accepts a connection when the
 * platform reports no policy errors, or else when the server certificate matches one of a fixed
 * list of pinned entries by issuer, subject and hash. The list and the callback are both set up in
 * the static constructor, so calling the empty Init is enough to activate them.
 * GetExpiringCertificates reads the same list to build a warning when the earliest entry's end
 * date is less than a month away.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Assets.Model.Base.Network.HttpServer
{
    public abstract class HttpsHandler
    {
        /// <summary>
        /// Holds one accepted certificate's issuer, subject, end date and hash. Only the issuer,
        /// subject and hash take part in matching.
        /// </summary>
        private class ClientCertificate
        {
            private readonly string _issuer;
            public readonly string Subject;
            /// <summary>
            /// Read only by GetExpiringCertificates, never by Check.
            /// </summary>
            public readonly DateTime DateTo;

            private readonly byte[] _certHash;

            public ClientCertificate(string issuer, string subject, DateTime dateTo, byte[] certHash)
            {
                _issuer = issuer;
                Subject = subject;
                DateTo = dateTo;
                _certHash = certHash;
            }

            /// <summary>
            /// Matches only if the issuer and subject are equal under an ordinal, case-insensitive
            /// comparison and the hash from GetCertHash has the same length and the same byte at
            /// every position. The first difference returns false.
            /// </summary>
            public bool Check(X509Certificate cert)
            {
                if (string.Compare(cert.Issuer, _issuer, StringComparison.OrdinalIgnoreCase) != 0)
                    return false;

                if (string.Compare(cert.Subject, Subject, StringComparison.OrdinalIgnoreCase) != 0)
                    return false;

                var certHash = cert.GetCertHash();

                // A length mismatch returns false before the loop, so the index never runs past
                // the stored array.
                if (certHash.Length != _certHash.Length)
                    return false;

                for (var i = 0; i < certHash.Length; i++)
                    if (certHash[i] != _certHash[i])
                        return false;

                return true;
            }
        }

        /// <summary>
        /// Filled once by the static constructor and never reassigned. The validation callback and
        /// GetExpiringCertificates both read it.
        /// </summary>
        private static readonly ClientCertificate[] Certificates;


        static HttpsHandler()
        {
            // Any single matching entry accepts the certificate, so the order of the entries does
            // not change the result.
            Certificates = new[]
            {
                // until 12-07-2018
                new ClientCertificate(
                    "CN=Go Daddy Secure Certificate Authority - G2, OU=http://certs.godaddy.com/repository/, O=\"GoDaddy.com, Inc.\", L=Scottsdale, S=Arizona, C=US",
                    "CN=*.seldazo.zone, OU=Domain Control Validated",
                    new DateTime(2018, 7, 12),
                    new byte[]
                    {
                        243, 171, 199, 227, 72, 241, 124, 139, 63, 185, 76, 228,
                        20, 128, 98, 67, 238, 220, 139, 169
                    }
                ),
                // until 11-03-2019
                new ClientCertificate(
                    "CN=Go Daddy Secure Certificate Authority - G2, OU=http://certs.godaddy.com/repository/, O=\"GoDaddy.com, Inc.\", L=Scottsdale, S=Arizona, C=US",
                    "CN=*.braredex.com, OU=Domain Control Validated",
                    new DateTime(2019, 3, 11),
                    new byte[]
                    {
                        235, 13, 47, 67, 43, 226, 176, 244, 154, 161, 113, 98, 44,
                        174, 32, 177, 168, 156, 69, 205
                    }
                ),
                // until 02-05-2020
                new ClientCertificate(
                    "CN=COMODO RSA Domain Validation Secure Server CA, O=COMODO CA Limited, L=Salford, S=Greater Manchester, C=GB",
                    "CN=*.braredex.com, OU=PositiveSSL Wildcard, OU=Domain Control Validated",
                    new DateTime(2020, 5, 2),
                    new byte[]
                    {
                        155, 185, 8, 205, 159, 21, 26, 60, 182, 33, 85, 13, 240,
                        165, 38, 148, 35, 103, 57, 178
                    }
                ),
                new ClientCertificate(
                    "CN=Sectigo RSA Domain Validation Secure Server CA, O=Sectigo Limited, L=Salford, S=Greater Manchester, C=GB",
                    "CN=*.braredex.com, OU=PositiveSSL Wildcard, OU=Domain Control Validated",
                    new DateTime(2022, 4, 6),
                    new byte[]
                    {
                        109, 72, 180, 83, 201, 206, 10, 201, 24, 7, 114, 77,
                        115, 246, 14, 37, 44, 169, 81, 26
                    }
                ),
                // until 12-07-2020
                new ClientCertificate(
                    "CN=Go Daddy Secure Certificate Authority - G2, OU=http://certs.godaddy.com/repository/, O=\"GoDaddy.com, Inc.\", L=Scottsdale, S=Arizona, C=US",
                    "CN=*.seldazo.zone, OU=Domain Control Validated",
                    new DateTime(2020, 07, 12),
                    new byte[]
                    {
                        122, 237, 148, 29, 184, 12, 25, 43, 237, 113, 75, 221,
                        254, 91, 241, 175, 86, 54, 175, 23
                    }),
                // until 12-07-2022
                new ClientCertificate(
                    "CN=Go Daddy Secure Certificate Authority - G2, OU=http://certs.godaddy.com/repository/, O=\"GoDaddy.com, Inc.\", L=Scottsdale, S=Arizona, C=US",
                    "CN=*.seldazo.zone, OU=Domain Control Validated",
                    new DateTime(2022, 07, 12),
                    new byte[]
                    {
                        40, 147, 160, 67, 212, 36, 130, 190, 143, 176, 245, 237,
                        78, 53, 154, 80, 117, 234, 96, 70
                    }),
                // until 01-11-2019
                new ClientCertificate(
                    "CN=Go Daddy Secure Certificate Authority - G2, OU=http://certs.godaddy.com/repository/, O=\"GoDaddy.com, Inc.\", L=Scottsdale, S=Arizona, C=US",
                    "CN=*.x-braredex.com, OU=Domain Control Validated",
                    new DateTime(2019, 11, 01),
                    new byte[]
                    {
                        51, 68, 252, 130, 60, 141, 68, 99, 20, 129, 108, 75, 86,
                        68, 87, 113, 172, 39, 253, 177
                    }),
                // until 01-11-2021
                new ClientCertificate(
                    "CN=Go Daddy Secure Certificate Authority - G2, OU=http://certs.godaddy.com/repository/, O=\"GoDaddy.com, Inc.\", L=Scottsdale, S=Arizona, C=US",
                    "CN=*.x-braredex.com, OU=Domain Control Validated",
                    new DateTime(2021, 11, 01),
                    new byte[]
                    {
                        158, 78, 166, 178, 43, 97, 37, 127, 39, 154, 0, 134, 98,
                        79, 234, 233, 122, 148, 108, 190
                    })
            };

            // Registered after Certificates is assigned, so the lambda never sees a null array.
            // Using += adds to any callback already set instead of replacing it.
            ServicePointManager.ServerCertificateValidationCallback +=
                (o, certificate, chain, errors) =>
                {
                    // Certificates that pass the platform's own checks are accepted without
                    // consulting the list. The list is only searched when some policy error is
                    // reported.
                    if (errors == SslPolicyErrors.None)
                        return true;

                    for (var i = 0; i < Certificates.Length; i++)
                        if (Certificates[i].Check(certificate))
                            return true;

                    return false;
                };
        }

        /// <summary>
        /// Has no body. Calling a static member makes the runtime run the static constructor first
        /// if it has not yet run, and that registers the callback.
        /// </summary>
        public static void Init()
        {
        }

        public static string GetExpiringCertificates()
        {
            // Compares against the earliest DateTo of all entries, including any already past.
            // Example: if that date is two weeks from now, now plus one month is later, so the
            // message is returned; if it is two months away, null is returned.
            var month = DateTime.UtcNow.AddMonths(1);

            var dt = Certificates.Min(c => c.DateTo);

            if (month > dt)
                return string.Format("SSL certificate will expire at {0}", dt.ToShortDateString());
            else
                return null;
        }
    }
}
