using System;
using System.Linq;
using System.Threading.Tasks;
using FFMpegCore;
using FFMpegCore.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace AirShare.Pages.Controls
{
    public class AVConverter : ComponentBase
    {
        [Parameter]
        public FSEntry FileEntry { get; set; }
        [Parameter]
        public string Path { get; set; }

        private string msg { get; set; }
        private string Target { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "h6");
            builder.AddContent(1, FileEntry?.Name);
            builder.CloseElement();
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-group");
            builder.AddMarkupContent(4, "<label>Make</label>");
            builder.OpenElement(5, "select");
            builder.AddAttribute(6, "class", "form-control");
            builder.AddAttribute(7, "value", BindConverter.FormatValue(Target));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, value => Target = value, Target));
            builder.SetUpdatesAttributeName("value");
            builder.AddMarkupContent(9, "<option value=\"\"></option><option value=\"mp3\"> Audio only (MP3) </option><option value=\"720\"> Video 720p </option><option value=\"480\"> Video 480p </option><option value=\"360\"> Video 360p </option>");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(10, "input");
            builder.AddAttribute(11, "class", "btn btn-success");
            builder.AddAttribute(12, "type", "button");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Convert()));
            builder.AddAttribute(14, "value", "Convert");
            builder.CloseElement();
            builder.OpenElement(15, "h6");
            builder.AddContent(16, msg);
            builder.CloseElement();
        }

        public async Task Convert()
        {
            if (string.IsNullOrEmpty(Target))
            {
                msg = "Pick what to make first";
                return;
            }
            string input = System.IO.Path.Combine(Path, FileEntry.Name);
            string output = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(input), System.IO.Path.GetFileNameWithoutExtension(input) + (Target == "mp3" ? ".mp3" : "." + Target + "p.mp4"));
            msg = "Converting, please wait...";
            StateHasChanged();
            try
            {
                await FFMpegArguments.FromFileInput(input).OutputToFile(output, true, options =>
                {
                    if (Target == "mp3")
                    {
                        options.DisableVideo().WithAudioCodec(AudioCodec.LibMp3Lame);
                    }
                    else
                    {
                        options.WithVideoFilters(filters => filters.Scale(-2, int.Parse(Target))).WithVideoCodec(VideoCodec.LibX264).WithAudioCodec(AudioCodec.Aac);
                    }
                }).ProcessAsynchronously();
                msg = "Made " + System.IO.Path.GetFileName(output);
            }
            catch (Exception e)
            {
                msg = e.Message.Split('\n').Last();
            }
        }
    }
}
