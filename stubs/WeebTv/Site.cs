// Stand-in for the weeb.tv site, which is gone: one account, given at the start with
// --user NAME --password PASS, and a few channels. It answers the two requests ConsoleApplication1 makes,
// the channel's page and the player API, worked out from each request.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace WeebTv
{
    public static class Site
    {
        // name, channel id, whether it has a high-quality stream
        private static readonly (string Name, string Cid, bool HighQuality)[] Channels =
        {
            ("tvp1", "1001", true),
            ("tvp2", "1002", false),
            ("polsat", "1003", true),
        };

        public static WebApplication Start(string[] args)
        {
            var app = WebApplication.Create(args);
            string user = app.Configuration["user"];
            string password = app.Configuration["password"];

            app.MapPost("/channel/{name}", (string name) =>
            {
                var channel = Channels.FirstOrDefault(c => c.Name == name);
                if (channel.Name == null)
                {
                    return Results.NotFound();
                }
                return Results.Content("<html><body><embed src=\"player.swf\" flashvars=\"&cid=" + channel.Cid + "\" /></body></html>", "text/html");
            });

            app.MapPost("/api/setPlayer", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var channel = Channels.FirstOrDefault(c => c.Cid == form["cid"]);
                if (form["username"] != user || form["userpassword"] != password || channel.Name == null)
                {
                    return "0=-1";
                }
                return "0=1&73=" + Guid.NewGuid().ToString("N") + "&10=rtmp%3A%2F%2Fstream.weeb.tv%2F" + channel.Name
                    + "&11=live&20=" + (channel.HighQuality ? "1" : "0") + "&8=" + channel.Cid;
            });

            app.Start();
            return app;
        }

        public static void Main(string[] args)
        {
            Start(args).WaitForShutdown();
        }
    }
}
