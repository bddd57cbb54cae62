using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AirShare.Pages.Controls;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace AirShare.Tests
{
    // The app's file and share-link endpoints, served on a loopback port
    public class AppServer : WebApplicationFactory<Program>
    {
        public AppServer()
        {
            UseKestrel(0);
            StartServer();
        }
    }

    public class EndpointTests : PageTest, IClassFixture<AppServer>
    {
        private readonly HttpClient Client;

        public EndpointTests(AppServer server)
        {
            Client = server.CreateClient();
        }

        private Task<HttpResponseMessage> Get(string url, User usr = null, string range = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (usr != null)
            {
                request.Headers.Add("Cookie", "ut=" + usr.Token(0));
            }
            if (range != null)
            {
                request.Headers.Add("Range", range);
            }
            return Client.SendAsync(request);
        }

        private static string Query(string path) => "?" + Uri.EscapeDataString(path);

        [Fact]
        public async Task TheHostPageRoutesToThePagesWithTheirScripts()
        {
            string page = await Client.GetStringAsync("/explorer?%2F--");
            Assert.Contains("<base href=\"/\">", page);
            string script = await Client.GetStringAsync("airshare.js");
            Assert.Contains("function DrawUI()", script);
            Assert.Equal(HttpStatusCode.OK, (await Client.GetAsync(page.Split("<script src=\"")[1].Split('"')[0])).StatusCode);
        }

        [Fact]
        public async Task TheStylesheetsThatTheHostPageLinksAndTheirFontsAreServed()
        {
            string page = await Client.GetStringAsync("/explorer?%2F--");
            var fonts = new System.Collections.Generic.List<string>();
            foreach (string sheet in page.Split("<link rel=\"stylesheet\" href=\"").Skip(1).Select(s => s.Split('"')[0]))
            {
                string css = await Client.GetStringAsync(sheet);
                foreach (string font in css.Split("url(").Skip(1).Select(u => u.Split(')')[0].Trim('\'', '"').Split('?', '#')[0]))
                {
                    Assert.Equal(HttpStatusCode.OK, (await Client.GetAsync(new Uri(new Uri(Client.BaseAddress, sheet), font))).StatusCode);
                    fonts.Add(Path.GetFileName(font));
                }
            }
            Assert.Contains("fontawesome-webfont.woff2", fonts);
            Assert.Contains("boxicons.woff2", fonts);
        }

        [Fact]
        public async Task FilesNeedAUserWhoMayReadThem()
        {
            string mine = Make("mine/a.txt", "hello");
            string other = Make("other/b.txt");
            User friend = Core.AddUser("reader", "password1", UserLevel.friend, Path.GetDirectoryName(mine), "", "");

            Assert.Equal(HttpStatusCode.Unauthorized, (await Get("OpenFile/a.txt" + Query(mine))).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await Get("OpenStream/b.txt" + Query(other), friend)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await Get("PlayVideo/c.mp4" + Query(mine + ".mp4"), friend)).StatusCode);

            var download = await Get("OpenFile/a.txt" + Query(mine), friend);
            Assert.Equal("attachment", download.Content.Headers.ContentDisposition.DispositionType);
            Assert.Equal("hello", await download.Content.ReadAsStringAsync());

            var inline = await Get("OpenStream/a.txt" + Query(mine), friend, "bytes=1-2");
            Assert.Equal(HttpStatusCode.PartialContent, inline.StatusCode);
            Assert.Equal("text/plain", inline.Content.Headers.ContentType.MediaType);
            Assert.Null(inline.Content.Headers.ContentDisposition);
            Assert.Equal("el", await inline.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task GetLinkDownloadsTheFileTwiceThenAnswersNotFound()
        {
            SignedIn("sharer", UserLevel.root);
            Make("a.txt", "shared");
            Nav.NavigateTo("explorer?" + Uri.EscapeDataString(Dir));
            var cut = Render<Explorer>();
            cut.WaitForAssertion(() => cut.FindAll("#myTable > tbody > tr td").First(td => td.TextContent == "a.txt").ParentElement.Children[0].Click());
            cut.FindAll(".modal button").First(b => b.TextContent.Contains("Get Link")).Click();
            string link = cut.Find(".modal input[placeholder='File URL']").GetAttribute("value");
            Assert.StartsWith("http://localhost/hlnk/a.txt?", link);

            string local = new Uri(link).PathAndQuery;
            Assert.Equal("shared", await (await Get(local)).Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.OK, (await Get(local)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await Get(local)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await Get("hlnk/a.txt?unknown")).StatusCode);
        }

        [Fact]
        public async Task TheWgetScriptFetchesTheWholeTreeOnce()
        {
            Make("tree/top.txt", "top");
            Make("tree/it's/deep.txt", "deep");
            string key = HashLinks.AddDirectory(new HashedDirectory(Path.Combine(Dir, "tree"), Client.BaseAddress.ToString(), 1, "bash"));
            var response = await Get("hlnk/tree?" + key);
            Assert.Equal("tree.sh", response.Content.Headers.ContentDisposition.FileNameStar);
            string target = Directory.CreateTempSubdirectory("airshare-wget").FullName;
            File.WriteAllText(Path.Combine(target, "tree.sh"), await response.Content.ReadAsStringAsync());

            Assert.Equal(0, RunScript(target));
            Assert.Equal("top", File.ReadAllText(Path.Combine(target, "tree/top.txt")));
            Assert.Equal("deep", File.ReadAllText(Path.Combine(target, "tree/it's/deep.txt")));
            Assert.NotEqual(0, RunScript(target));
            Assert.Equal(HttpStatusCode.NotFound, (await Get("hlnk/tree?" + key)).StatusCode);
        }

        private static int RunScript(string folder)
        {
            var bash = Process.Start(new ProcessStartInfo("bash", "tree.sh") { WorkingDirectory = folder, RedirectStandardError = true });
            bash.StandardError.ReadToEnd();
            bash.WaitForExit();
            return bash.ExitCode;
        }

        [Fact]
        public async Task TheCurlScriptMakesTheTreeAndFetchesEachFileOnce()
        {
            Make("tree/sub/50%.txt", "half");
            string key = HashLinks.AddDirectory(new HashedDirectory(Path.Combine(Dir, "tree"), Client.BaseAddress.ToString(), 1, "cmd"));
            var response = await Get("hlnk/tree?" + key);
            Assert.Equal("tree.cmd", response.Content.Headers.ContentDisposition.FileNameStar);
            string[] lines = (await response.Content.ReadAsStringAsync()).Split("\r\n");

            Assert.Equal(new[] { "@echo off", "mkdir \"tree\"", "mkdir \"tree\\sub\"" }, lines.Take(3));
            Assert.StartsWith("curl -o \"tree\\sub\\50%%.txt\" \"" + Client.BaseAddress + "hlnk/50%%25.txt?", lines[3]);
            string url = lines[3].Split(' ')[3].Trim('"').Replace("%%", "%");
            Assert.Equal("half", await (await Get(url)).Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.NotFound, (await Get(url)).StatusCode);
        }
    }
}
