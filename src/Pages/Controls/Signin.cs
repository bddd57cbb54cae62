using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace AirShare.Pages.Controls
{
    [Route("/")]
    public class Signin : ComponentBase
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private NavigationManager NavMan { get; set; }

        private string msg { get; set; }
        private string TxtName { get; set; }
        private string TxtPass { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h2>AirShare - Sign in</h2>\n");
            builder.OpenElement(1, "h4");
            builder.AddContent(2, msg);
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "form-group");
            builder.AddMarkupContent(5, "<label>User Name</label>");
            builder.OpenElement(6, "input");
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "name", "name");
            builder.AddAttribute(9, "value", BindConverter.FormatValue(TxtName));
            builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, value => TxtName = value, TxtName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(11, "<label>Password</label>");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "class", "form-control");
            builder.AddAttribute(14, "name", "pass");
            builder.AddAttribute(15, "type", "password");
            builder.AddAttribute(16, "value", BindConverter.FormatValue(TxtPass));
            builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, value => TxtPass = value, TxtPass));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(18, "input");
            builder.AddAttribute(19, "class", "btn btn-success");
            builder.AddAttribute(20, "type", "button");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SignIn()));
            builder.AddAttribute(22, "value", "Sign in");
            builder.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                if (Core.Authdetails.IsDefault)
                {
                    NavMan.NavigateTo("/users", true);
                    return;
                }
                string p = await JSRuntime.InvokeAsync<string>("GetCookie", "ut");
                if (p != null && Core.AuthToken(p) != null)
                {
                    GoOn();
                }
            }
        }

        public async Task SignIn()
        {
            User usr = Core.Auth(TxtName, TxtPass);
            if (usr == null)
            {
                msg = "Wrong user name / password";
                return;
            }
            Core.Log("Signin Success : " + usr.Name);
            await JSRuntime.InvokeVoidAsync("SetCookie", "ut", usr.Token(0));
            GoOn();
        }

        // Goes on to what follows the '?' (explorer?<path>, Settings), kept inside the app, else to the home listing
        private void GoOn()
        {
            string next = new Uri(NavMan.Uri).Query.TrimStart('?');
            NavMan.NavigateTo(NavMan.BaseUri + (next.Length > 0 ? next : "explorer?/--"), true);
        }
    }
}
