using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Playwright;
using Xunit;

namespace AirShare.Tests
{
    // The app's pages and scripts in Debian's headless Chromium, against the app on a loopback port
    public class BrowserTests : PageTest, IClassFixture<AppServer>
    {
        private readonly Uri Base;

        public BrowserTests(AppServer server)
        {
            Base = server.CreateClient().BaseAddress;
        }

        // The Explorer on a folder, signed in as an admin, once its script has drawn the UI
        private async Task<IPage> Explorer(IPlaywright playwright, string folder)
        {
            var browser = await playwright.Chromium.LaunchAsync(new() { ExecutablePath = "/usr/bin/chromium", Args = new[] { "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync" } });
            var context = await browser.NewContextAsync();
            await context.AddCookiesAsync(new[] { new Cookie { Name = "ut", Value = SignedIn("viewer", UserLevel.root).Token(0), Url = Base.ToString() } });
            var page = await context.NewPageAsync();
            page.SetDefaultTimeout(15000);
            await page.GotoAsync(Base + "explorer?" + Uri.EscapeDataString(folder));
            await page.WaitForFunctionAsync("window.uiDrawn");
            return page;
        }

        [Fact]
        public async Task TheHeaderIconsToggleFullScreenTheRightSideListAndTheUserMenu()
        {
            using var playwright = await Playwright.CreateAsync();
            var page = await Explorer(playwright, Dir);
            await page.ClickAsync("#fullScreenMode i");
            await page.WaitForFunctionAsync("document.fullscreenElement !== null");
            await page.ClickAsync("#fullScreenMode i");
            await page.WaitForFunctionAsync("document.fullscreenElement === null");

            await page.ClickAsync("#rightSideTrigger i");
            Assert.False(await page.IsVisibleAsync(".right-side-content"));
            await page.ClickAsync("#rightSideTrigger i");
            await page.ClickAsync(".fa-user-o");
            Assert.True(await page.IsVisibleAsync("a[href='/settings']"));
        }

        [Fact]
        public async Task ThePhotoEditorRotatesMirrorsAndSavesTheShownImage()
        {
            Run(Dir, "convert", "-size 3x2 xc:white -fill red -draw \"point 0,0\" " + Path.Combine(Dir, "photo.png"));
            using var playwright = await Playwright.CreateAsync();
            var page = await Explorer(playwright, Dir);
            await page.DblClickAsync("td:text-is('photo.png')");
            await page.WaitForFunctionAsync("document.getElementById('image-view')?.naturalWidth > 0");
            // The canvases' count and size, then the red of its top corners
            Func<Task<string>> canvas = () => page.EvaluateAsync<string>("(() => { var c = document.querySelectorAll('#photo-edit-area canvas'), d = c[0].getContext('2d'); return c.length + ' ' + c[0].width + 'x' + c[0].height + ' ' + d.getImageData(0, 0, 1, 1).data[2] + ' ' + d.getImageData(c[0].width - 1, 0, 1, 1).data[2]; })()");

            await page.ClickAsync("button:text-is('edit')");
            Assert.Equal("1 3x2 0 255", await canvas());
            await page.ClickAsync("#photo-edit-area button:text-is('Rotate')");
            Assert.Equal("1 2x3 255 0", await canvas());
            await page.ClickAsync("#photo-edit-area button:text-is('Mirror')");
            Assert.Equal("1 2x3 0 255", await canvas());

            var download = await page.RunAndWaitForDownloadAsync(() => page.ClickAsync("#photo-edit-area button:text-is('Save')"));
            Assert.Equal("photo-edited.png", download.SuggestedFilename);
            string saved = Path.Combine(Dir, download.SuggestedFilename);
            await download.SaveAsAsync(saved);
            string pixels = Run(Dir, "convert", saved + " -depth 8 txt:-");
            Assert.StartsWith("# ImageMagick pixel enumeration: 2,3,", pixels);
            Assert.Contains("\n0,0: (255,0,0", pixels);
            Assert.Contains("\n1,0: (255,255,255", pixels);

            await page.ClickAsync("button:text-is('edit')");
            Assert.Equal("1 3x2 0 255", await canvas());
        }
    }
}
