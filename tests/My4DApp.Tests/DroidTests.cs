/*
 * Checks Android platform pieces. The HTTP handler from the IHttp dependency service is tried
 * against a local TLS server that presents a self-signed certificate. The home tab renderer must
 * put an icon and title into each tab's custom view. MyTabbedRenderer must hide its tab strip.
 * Forms.Init with a MainActivity comes first, either directly or through Start, so that the
 * Android services and renderers resolve.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using My4DApp.Droid;
using My4DApp.Droid.Renderer;
using My4DApp.Interface;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static My4DApp.Tests.AppRun;

namespace My4DApp.Tests
{
    public class DroidTests
    {
        [Fact]
        public async Task GetHandlerRefusesAnUntrustedCertificateAndAnotherName()
        {
            // The certificate names results.example and is valid from a day before now to a day
            // after. Round-tripping it through PFX bytes gives the server a certificate that
            // carries its private key.
            using var key = RSA.Create(2048);
            using var made = new CertificateRequest("CN=results.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            var certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
            // Port 0 lets the system pick a free port, which is read back to build the URL.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The server accepts connections one at a time, completes the TLS handshake, reads the
            // request headers up to the blank line and answers 200 with the body "ok". An
            // IOException, as when the client rejects the certificate, ends only that connection.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    using var tls = new SslStream(client.GetStream());
                    try
                    {
                        await tls.AuthenticateAsServerAsync(certificate);
                        using var reader = new StreamReader(tls);
                        while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                        await tls.WriteAsync("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok"u8.ToArray());
                    }
                    catch (IOException) { }
                }
            });
            var url = $"https://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";

            Forms.Init(new MainActivity(), null);
            var handler = DependencyService.Get<IHttp>().GetHandler();
            // The request must fail, because the certificate is not trusted and its name does not
            // match 127.0.0.1.
            await Assert.ThrowsAsync<HttpRequestException>(() => new HttpClient(handler).GetStringAsync(url));
            listener.Stop();

            // A trusted chain: only the name decides.
            var check = handler.ServerCertificateCustomValidationCallback;
            // The callback is called directly with only a name mismatch reported, and must return
            // false.
            Assert.False(check(new HttpRequestMessage(HttpMethod.Get, url), certificate, null, SslPolicyErrors.RemoteCertificateNameMismatch));
        }

        [Fact]
        public async Task EachHomeTabShowsItsIconAndTitleInTheTabItemView()
        {
            using var run = await Start(Data(new[] { Draw("M", Today, 4100) }));

            var renderer = Assert.IsType<TabPageIconRenderer>(await OnMain(() => Platform.GetRenderer(run.Home)));
            // Child 1 of the renderer is the TabLayout. Its four tabs are the selection page plus
            // the three server pages.
            var tabs = (TabLayout)renderer.GetChildAt(1);
            Assert.Equal(4, tabs.TabCount);
            for (var i = 0; i < tabs.TabCount; i++)
            {
                var tab = tabs.GetTabAt(i);
                var text = tab.CustomView.FindViewById<TextView>(Resource.Id.text);
                Assert.Equal(await OnMain(() => run.Home.Children[i].Title), text.Text);
                // The colour is written as an unchecked int because ARGB 0xFF555555 is above
                // int.MaxValue.
                Assert.Equal(unchecked((int)0xFF555555), text.TextColors.DefaultColor);
                Assert.Same(tab.Icon, tab.CustomView.FindViewById<ImageView>(Resource.Id.icon).Background);
            }
            Assert.NotNull(tabs.GetTabAt(1).Icon);
        }

        [Fact]
        public void MyTabbedRendererHidesTheTabStrip()
        {
            var activity = new MainActivity();
            Forms.Init(activity, null);
            var renderer = new MyTabbedRenderer(activity);

            // A one-page TabbedPage is enough, since only the strip's visibility is checked.
            renderer.SetElement(new TabbedPage { Children = { new ContentPage { Title = "Magnum" } } });

            Assert.Equal(ViewStates.Gone, ((TabLayout)renderer.GetChildAt(1)).Visibility);
        }
    }
}
