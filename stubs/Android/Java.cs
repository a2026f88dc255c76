// Stand-in for the Android SDK's Java and TLS types that PreparedHttpClient calls. AndroidClientHandler
// checks a server's certificate the way Android's does: its socket factory decides an untrusted chain
// and its hostname verifier decides a name that does not match the certificate.
using System;
using System.Net.Http;
using System.Net.Security;
using Android.Net;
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
        internal virtual bool TrustsUnverifiedChain => false;
    }

    public class HttpsURLConnection : Java.Lang.Object, ISSLSession
    {
        public HttpsURLConnection(Uri url) => URL = url;

        public Uri URL { get; }

        public string PeerHost => URL.Host;
    }
}

namespace Android.Net
{
    public class SSLSessionCache : Java.Lang.Object
    {
    }

    public class SSLCertificateSocketFactory : SSLSocketFactory
    {
        bool insecure;

        // A factory that skips all certificate checks; the timeout and cache do not change that here.
        public static SSLSocketFactory GetInsecure(int handshakeTimeoutMillis, SSLSessionCache cache) =>
            new SSLCertificateSocketFactory { insecure = true };

        internal override bool TrustsUnverifiedChain => insecure;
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
                var connection = new HttpsURLConnection(request.RequestUri);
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
