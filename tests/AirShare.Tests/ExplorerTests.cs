using System;
using System.IO;
using System.Linq;
using AirShare.Pages.Controls;
using AngleSharp.Dom;
using Bunit;
using Xunit;

namespace AirShare.Tests
{
    public class ExplorerTests : PageTest
    {
        private IRenderedComponent<Explorer> Open(string path, UserLevel level = UserLevel.root, bool wait = true)
        {
            SignedIn("viewer", level, Dir);
            Nav.NavigateTo("explorer?" + Uri.EscapeDataString(path));
            var cut = Render<Explorer>();
            cut.WaitForAssertion(() => Assert.True(!wait || Names(cut).Any()));
            return cut;
        }

        private static string[] Names(IRenderedComponent<Explorer> cut) => cut.FindAll("#myTable > tbody > tr").Select(r => r.Children.ElementAtOrDefault(2)?.TextContent).Where(n => n != null).ToArray();

        private static IElement Row(IRenderedComponent<Explorer> cut, string name) => cut.FindAll("#myTable > tbody > tr").First(r => r.Children.ElementAtOrDefault(2)?.TextContent == name);

        private static void Click(IRenderedComponent<Explorer> cut, string selector, string text) => cut.FindAll(selector).First(e => e.TextContent.Contains(text)).Click();

        [Fact]
        public void AFriendBrowsesFromTheHomeListingThroughFoldersAndBack()
        {
            Make("sub/b.png");
            Make("a.txt");
            var cut = Open("/--", UserLevel.friend);
            Assert.Equal(new[] { Core.GetAirSharedDir(), Dir }, Names(cut));

            Row(cut, Dir).DoubleClick();
            cut.WaitForAssertion(() => Assert.Equal(new[] { "sub", "a.txt" }, Names(cut)));
            Assert.Equal("File, Text", Row(cut, "a.txt").Children[3].TextContent);
            Row(cut, "sub").DoubleClick();
            cut.WaitForAssertion(() => Assert.Equal(new[] { "b.png" }, Names(cut)));
            Assert.Equal("explorer?" + Uri.EscapeDataString(Dir + "/"), cut.FindAll("ol.breadcrumb a").Last().GetAttribute("href"));

            cut.FindAll(".ecaps-triggers")[0].Click();
            cut.WaitForAssertion(() => Assert.Equal(new[] { "sub", "a.txt" }, Names(cut)));
            cut.FindAll(".ecaps-triggers")[0].Click();
            cut.WaitForAssertion(() => Assert.Equal(new[] { Core.GetAirSharedDir(), Dir }, Names(cut)));
            Row(cut, Dir).DoubleClick();
            cut.FindAll(".ecaps-triggers")[1].Click();
            cut.WaitForAssertion(() => Assert.EndsWith("explorer?%2F--", Nav.Uri));
        }

        [Fact]
        public void AFriendCannotOpenAFolderOutsideTheirPaths()
        {
            var cut = Open("/etc", UserLevel.friend, false);
            cut.WaitForAssertion(() => Assert.Contains("You are not authorized to view this content", cut.Markup));
        }

        [Fact]
        public void AMissingFolderShowsAccessDenied()
        {
            var cut = Open("/--");
            Nav.NavigateTo("explorer?" + Uri.EscapeDataString(Dir + "/missing"));
            cut.WaitForAssertion(() => Assert.Contains("Folder Access Denied!", cut.Markup));
        }

        [Fact]
        public void ASearchFindsFilesFoldersDownAndOpensThemOrFindsNothing()
        {
            string found = Make("one/two/Needle.txt", "deep");
            Make("other.txt");
            var cut = Open(Dir);
            cut.Find("input[placeholder='Search...']").Input("needle");
            cut.WaitForAssertion(() => Assert.Equal(new[] { found }, Names(cut)));

            cut.WaitForAssertion(() =>
            {
                Row(cut, found).DoubleClick();
                Assert.Equal("http://localhost/OpenStream/" + Uri.EscapeDataString(found) + "?" + Uri.EscapeDataString(found), cut.Find(".modal iframe").GetAttribute("src"));
            });

            cut.Find("input[placeholder='Search...']").Input("zzz");
            cut.WaitForAssertion(() => Assert.Contains("Searching for zzz Please Wait", cut.Markup));
        }

        [Fact]
        public void PropertiesShowAFileAndAFolder()
        {
            Make("sub/x");
            Make("a.txt", "hello");
            var cut = Open(Dir);
            Row(cut, "a.txt").Children[0].Click();
            string props = cut.Find(".modal").TextContent;
            Assert.Contains("File Properties", props);
            Assert.Contains("5 bytes", props);
            Assert.Contains(File.GetLastWriteTime(Path.Combine(Dir, "a.txt")).ToString(), props);

            cut.Find(".modal button.close").Click();
            Row(cut, "sub").Children[0].Click();
            props = cut.Find(".modal").TextContent;
            Assert.Contains("Folder Properties", props);
            Assert.Contains(Path.Combine(Dir, "sub"), props);

            // The shown folder's own Properties, from the table header, act on it and not on the entry shown before
            Click(cut, ".modal button", "Get Link WGET");
            cut.Find(".modal button.close").Click();
            Click(cut, "a.dropdown-item", "Properties");
            Click(cut, ".modal button", "Get Link WGET");
            string key = cut.Find(".modal input[placeholder='File URL']").GetAttribute("value").Split('?')[1];
            Assert.Equal(Dir, ((HashedDirectory)HashLinks.Use(key)).Folder);
            Click(cut, ".modal button", "Download only files in this Folder");
            WaitUntil(() => JSInterop.Invocations["OpenNew"].Count == 1);
            Assert.StartsWith("OpenFile/a.txt?", (string)JSInterop.VerifyInvoke("OpenNew").Arguments[0]);
        }

        [Theory]
        [InlineData("Folder", "made", "made")]
        [InlineData("File", "made.txt", "made.txt")]
        [InlineData("File", "a.txt", "a.txt")]
        public void NewFolderAndFileAppearAndATakenNameChangesNothing(string kind, string name, string expected)
        {
            Make("a.txt", "kept");
            var cut = Open(Dir);
            Click(cut, "a.dropdown-item", kind);
            cut.Find(".modal input[type=text]").Change(name);
            Click(cut, ".modal button", "Create");
            cut.WaitForAssertion(() => Assert.Contains(expected, Names(cut)));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(Dir, "a.txt")));
            Assert.Equal(kind == "Folder", Directory.Exists(Path.Combine(Dir, name)));
        }

        [Fact]
        public void AReadOnlyFriendCreatesNothingInsideOrOutsideTheirFolder()
        {
            var cut = Open(Dir, UserLevel.friend, false);
            foreach (var (kind, name) in new[] { ("Folder", "made"), ("Folder", "../" + Path.GetFileName(Dir) + "-out"), ("File", Dir + "-out.txt") })
            {
                Click(cut, "a.dropdown-item", kind);
                cut.Find(".modal input[type=text]").Change(name);
                Click(cut, ".modal button", "Create");
            }
            Assert.False(Directory.Exists(Path.Combine(Dir, "made")));
            Assert.False(Directory.Exists(Dir + "-out"));
            Assert.False(File.Exists(Dir + "-out.txt"));
        }

        [Fact]
        public void AnExplorerThatWasLeftNoLongerFollowsNavigation()
        {
            Make("sub/s.txt");
            Open(Dir);
            DisposeComponentsAsync().Wait();
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            Nav.NavigateTo("explorer?" + Uri.EscapeDataString(Path.Combine(Dir, "sub")));
            Console.SetOut(console);
            Assert.DoesNotContain("cd lcp", log.ToString());
        }

        [Theory]
        [InlineData("a.txt", "iframe", "OpenStream")]
        [InlineData("b.png", "img", "OpenStream")]
        [InlineData("c.pdf", "iframe", "OpenStream")]
        [InlineData("d.mp4", "iframe", "PlayVideo")]
        [InlineData("e.mp3", "iframe", "PlayAudio")]
        public void ADoubleClickShowsTheFileInThePopup(string name, string tag, string endpoint)
        {
            string path = Make(name);
            var cut = Open(Dir);
            Row(cut, name).DoubleClick();
            Assert.Equal("http://localhost/" + endpoint + "/" + name + "?" + Uri.EscapeDataString(path), cut.Find(".modal " + tag).GetAttribute("src"));
        }

        [Fact]
        public void ThePopupMinimizesAndRestoresAndAnotherKindDownloads()
        {
            Make("d.mp4");
            string other = Make("f.bin");
            var cut = Open(Dir);
            Row(cut, "d.mp4").DoubleClick();
            cut.Find(".modal .btn-light").Click();
            Assert.Contains("display: none", cut.Find(".modal").GetAttribute("style"));
            cut.FindAll(".ecaps-triggers")[2].Click();
            Assert.Contains("display: block", cut.Find(".modal").GetAttribute("style"));

            Row(cut, "f.bin").DoubleClick();
            Assert.Equal("OpenFile/f.bin?" + Uri.EscapeDataString(other), JSInterop.VerifyInvoke("OpenNew").Arguments[0]);
        }

        [Theory]
        [InlineData("Download only files in this Folder", new[] { "s.txt" })]
        [InlineData("Download all files inside this and sub folders", new[] { "s.txt", "t.txt" })]
        public void DownloadOnAFolderFetchesItsFilesAndWithSubfoldersThoseBelowToo(string button, string[] files)
        {
            Make("sub/s.txt");
            Make("sub/deep/t.txt");
            var cut = Open(Dir);
            Row(cut, "sub").Children[0].Click();
            Click(cut, ".modal button", button);
            WaitUntil(() => JSInterop.Invocations["OpenNew"].Count == files.Length);
            Assert.Equal(files.Select(f => "OpenFile/" + f), JSInterop.Invocations["OpenNew"].Select(i => ((string)i.Arguments[0]).Split('?')[0]).Order());
        }

        [Fact]
        public void FileServiceRules()
        {
            Assert.Equal("/--", FSService.ParentDir("/--"));
            Assert.Equal("/--", FSService.ParentDir("/"));
            Assert.Equal("/srv", FSService.ParentDir("/srv/a/"));
            Assert.Equal("/srv/a", FSService.ParentDir("?text?/srv/a"));
            Assert.Equal(Dir, FSService.NavigateText(Dir + "/no/such"));
            Assert.Equal("/--", FSService.NavigateText("no/such"));

            Make("s.CS");
            Make("u.weird");
            Make("p.JPG");
            var files = FSService.ListAllFiles(Dir, null).Files;
            Assert.Equal(new[] { "i-Image", "i-SourceCode", "i-Other" }, files.Select(f => f.IconicTypeCSS));
            Assert.True(files[1].CheckIs(FSFileAttrib.Text));
            Assert.Equal(FSFileAttrib.File | FSFileAttrib.Other, files[2].Atrb);

            Assert.Equal("512 bytes", Core.GetSizeString(512));
            Assert.Equal("1.5 KB", Core.GetSizeString(1536));
            Assert.Equal("3.2 MB", Core.GetSizeString(3355443));
            Assert.Equal(FileOperationCode.ArgumentException, FSService.NewFolder(Dir + "/a\0b", new User { Lvl = UserLevel.root }).Code);
        }
    }
}
