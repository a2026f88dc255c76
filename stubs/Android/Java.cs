// Stand-in for the Android SDK's Java and TLS types that PreparedHttpClient calls. AndroidClientHandler
// checks a server's certificate the way Android's does: its socket factory decides an untrusted chain
// and its hostname verifier decides a name that does not match the certificate. The default factory
// trusts no unverified chain, and the default verifier accepts only a name the certificate was issued for.
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Javax.Net.Ssl;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Javax.Net.Ssl
{
    public interface ISSLSession
    {
        string PeerHost { get; }
    }

    public interface IHostnameVerifier
    {
        bool Verify(string hostname, ISSLSession session);
    }

    public class SSLSocketFactory : Java.Lang.Object
    {
        internal bool TrustsUnverifiedChain => false;
    }

    public class HttpsURLConnection : Java.Lang.Object, ISSLSession
    {
        public HttpsURLConnection(Uri url, X509Certificate2 peerCertificate)
        {
            URL = url;
            PeerCertificate = peerCertificate;
        }

        public static SSLSocketFactory DefaultSSLSocketFactory { get; } = new SSLSocketFactory();

        public static IHostnameVerifier DefaultHostnameVerifier { get; } = new CertificateNameVerifier();

        public Uri URL { get; }

        public string PeerHost => URL.Host;

        internal X509Certificate2 PeerCertificate { get; }

        class CertificateNameVerifier : Java.Lang.Object, IHostnameVerifier
        {
            public bool Verify(string hostname, ISSLSession session) =>
                (session as HttpsURLConnection)?.PeerCertificate?.MatchesHostname(hostname) == true;
        }
    }
}

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        public AndroidClientHandler()
        {
            ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
            {
                var connection = new HttpsURLConnection(request.RequestUri, certificate);
                var chainErrors = errors & ~SslPolicyErrors.RemoteCertificateNameMismatch;
                if (chainErrors != SslPolicyErrors.None && ConfigureCustomSSLSocketFactory(connection)?.TrustsUnverifiedChain != true)
                    return false;
                if ((errors & SslPolicyErrors.RemoteCertificateNameMismatch) == 0)
                    return true;
                return GetSSLHostnameVerifier(connection)?.Verify(connection.PeerHost, connection) == true;
            };
        }

        protected virtual SSLSocketFactory ConfigureCustomSSLSocketFactory(HttpsURLConnection connection) => null;

        protected virtual IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection) => null;
    }
}
