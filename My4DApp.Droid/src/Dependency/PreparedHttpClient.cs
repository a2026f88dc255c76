/*
 * Supplies an HTTP handler for the shared IHttp interface through the Xamarin.Forms dependency
 * service. The handler is an AndroidClientHandler whose TLS socket factory and hostname check both
 * fall back to the platform's HttpsURLConnection defaults instead of per-connection settings.
 */
using System;
using System.Net.Http;

using Javax.Net.Ssl;

using Xamarin.Android.Net;

[assembly: Xamarin.Forms.Dependency(typeof(My4DApp.Droid.Dependency.PreparedHttpClient))]
namespace My4DApp.Droid.Dependency
{
    public class PreparedHttpClient : My4DApp.Interface.IHttp
    {
        public HttpClientHandler GetHandler()
        {
            //https://stackoverflow.com/questions/37764648/system-net-http-httpclient-and-android-ssl-factory

            return new DefaultSSLClientHandler();
        }
    }

    class DefaultSSLClientHandler : Xamarin.Android.Net.AndroidClientHandler
    {
        protected override SSLSocketFactory ConfigureCustomSSLSocketFactory(HttpsURLConnection connection)
        {
            // The same process-wide default factory is returned for every connection, so the
            // connection argument is ignored.
            return HttpsURLConnection.DefaultSSLSocketFactory;
        }

        protected override IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection)
        {
            return new DefaultSSLHostnameVerifier();
        }
    }

    class DefaultSSLHostnameVerifier : Java.Lang.Object, IHostnameVerifier {
        public bool Verify(string hostname, ISSLSession session)
        {
                // Each check is handed to the platform default verifier, so host names are judged
                // exactly as a plain HttpsURLConnection would judge them.
                return HttpsURLConnection.DefaultHostnameVerifier.Verify(hostname, session);
        }
    }
}
