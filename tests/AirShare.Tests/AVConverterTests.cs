using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AirShare.Pages.Controls;
using Bunit;
using FFMpegCore;
using Microsoft.AspNetCore.Components.Web;
using Xunit;

namespace AirShare.Tests
{
    public class AVConverterTests : PageTest
    {
        // The Video Converter dialog that the Explorer opens from a video's properties
        private IRenderedComponent<AVConverter> Converter(string video)
        {
            SignedIn("maker", UserLevel.root);
            Nav.NavigateTo("explorer?" + Uri.EscapeDataString(Dir));
            var cut = Render<Explorer>();
            cut.WaitForAssertion(() => cut.FindAll("#myTable td").First(td => td.TextContent == video).ParentElement.Children[0].Click());
            cut.Find(".modal-footer button.btn-success.active").Click();
            return cut.FindComponent<AVConverter>();
        }

        private static async Task<string> Convert(IRenderedComponent<AVConverter> converter, string target)
        {
            converter.Find("select").Change(target);
            await converter.Find("input[value=Convert]").ClickAsync(new MouseEventArgs());
            return converter.FindAll("h6")[1].TextContent;
        }

        [Fact]
        public async Task TheConverterMakesTheAudioAndASmallerVideoBesideTheVideo()
        {
            Process.Start("ffmpeg", "-loglevel error -f lavfi -i testsrc=duration=1:size=640x480:rate=10 -f lavfi -i sine=duration=1 -shortest -pix_fmt yuv420p " + Path.Combine(Dir, "clip.mp4")).WaitForExit();
            var converter = Converter("clip.mp4");
            Assert.Equal("clip.mp4", converter.Find("h6").TextContent);

            Assert.Equal("Pick what to make first", await Convert(converter, ""));
            Assert.Equal("Made clip.mp3", await Convert(converter, "mp3"));
            Assert.Equal("Made clip.360p.mp4", await Convert(converter, "360"));

            var audio = await FFProbe.AnalyseAsync(Path.Combine(Dir, "clip.mp3"));
            Assert.Null(audio.PrimaryVideoStream);
            Assert.Equal("mp3", audio.PrimaryAudioStream.CodecName);
            Assert.Equal(360, (await FFProbe.AnalyseAsync(Path.Combine(Dir, "clip.360p.mp4"))).PrimaryVideoStream.Height);
            Assert.Equal(new[] { "clip.360p.mp4", "clip.mp3", "clip.mp4" }, FSService.ListAllFiles(Dir, null).Files.Select(f => f.Name));
        }

        [Fact]
        public async Task AFileThatIsNotAVideoGivesFfmpegsErrorInTheDialog()
        {
            Make("fake.mp4", "not a video");
            var converter = Converter("fake.mp4");
            Assert.EndsWith("Invalid data found when processing input)", await Convert(converter, "mp3"));
            Assert.False(File.Exists(Path.Combine(Dir, "fake.mp3")));
        }
    }
}
