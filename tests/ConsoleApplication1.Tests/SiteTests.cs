using System;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace ConsoleApplication1.Tests
{
    // The weeb.tv stand-in on a loopback port, with the account of the config.ini shipped beside the program
    public sealed class SiteFixture : IDisposable
    {
        private readonly WebApplication site;

        public SiteFixture()
        {
            // This is set first because the getINI calls just below read the config from appPath.
            Module2.appPath = AppContext.BaseDirectory;
            // Port 0 lets the system choose a free port, and site.Urls reports the bound address
            // once Start has returned.
            site = WeebTv.Site.Start(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning",
                "--user", Module2.getINI("WeebUser"), "--password", Module2.getINI("WeebPass") });
            WebRequest.DefaultWebProxy = new WebProxy(site.Urls.First());
        }

        public void Dispose() => site.StopAsync().Wait();
    }

    public class SiteTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the credentials that
        /// WrongPasswordIsRefused overwrites are restored here.
        /// </summary>
        public SiteTests()
        {
            Module2.WeebUser = Module2.getINI("WeebUser");
            Module2.WeebPass = Module2.getINI("WeebPass");
        }

        [Fact]
        public void GetCidReadsChannelIdFromItsPage()
        {
            Assert.Equal("1001", Module2.get_cid("http://weeb.tv/channel/tvp1"));
            // An unknown channel gets a 404 from the site, which get_cid turns into this error
            // text.
            Assert.Equal("Get CID error", Module2.get_cid("http://weeb.tv/channel/none"));
        }

        [Fact]
        public void GetParamGivesParametersWithTicket()
        {
            string param = (string)Module2.get_param("1001");
            Assert.Contains("&10=rtmp://stream.weeb.tv/tvp1&", param);
            // The site's ticket is a Guid in "N" format, which is 32 lowercase hex digits.
            Assert.Matches("^[0-9a-f]{32}$", (string)Module2.get_ticket(param));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Module2.WeebPass = "wrong";
            // The site answers "0=-1" to a bad password, and get_ticket reports that with a
            // lowercase "error".
            Assert.Equal("Connection error", Module2.get_ticket((string)Module2.get_param("1001")));
        }

        [Fact]
        public void MainPrintsStreamOfChannel()
        {
            var output = new StringWriter();
            // Main prints to the console, so output is captured and then restored with AutoFlush,
            // since SetOut replaced the original writer.
            Console.SetOut(output);
            Module1.Main(new[] { "http://weeb.tv/channel/tvp1" });
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

            Assert.Contains("RTMP = rtmp://stream.weeb.tv/tvp1/liveHI", output.ToString());
            Assert.Matches("Ticket = [0-9a-f]{32}", output.ToString());
            // The expected size is the config's HIQBufferSize times 1000, matching the
            // high-quality stream above.
            Assert.Contains("BufferSize = " + int.Parse(Module2.getINI("HIQBufferSize")) * 1000, output.ToString());
        }
    }
}
