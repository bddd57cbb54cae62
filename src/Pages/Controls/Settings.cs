using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace AirShare.Pages.Controls
{
    [Route("/settings")]
    public class Settings : ComponentBase
    {
        [Inject]
        private UserData Userdata { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private NavigationManager NavMan { get; set; }

        private string msg { get; set; }
        private User usr { get; set; }

        private bool authed { get; set; } = false;

        private bool Failed { get; set; } = false;
        private string ProgOut { get; set; }
        private string ProgErr { get; set; }

        private string TxtNgrokAuth { get; set; }
        private string BtnNgrokAuth => String.IsNullOrEmpty(TxtNgrokAuth) ? "Deauth" : "Auth";

        private string LetMeSleepStat => "Let me sleep is turned " + (AirShare.Settings.SystemControlSettings.LetMeSleep ? "on" : "off");

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h2>Settings</h2>\n\n");
            builder.AddMarkupContent(1, "<div><a href=\"/users\"><i class=\"bx bx-user font-15\"></i> User Management</a></div>\n\n<br>\n<br>\n\n");
            builder.OpenElement(2, "h2");
            builder.AddContent(3, msg);
            builder.CloseElement();
            builder.AddMarkupContent(4, "\n\n<br>\n<br>\n<br>\n");
            // Run Sample Programs, Update AirShare, configuring ngrok
            builder.AddMarkupContent(5, "<h2> Excecute Programs </h2>");
            if (authed)
            {
                builder.OpenElement(10, "div");
                builder.OpenElement(11, "table");
                builder.AddAttribute(12, "style", "border: 1px; padding: 10px");
                builder.AddMarkupContent(13, "<tr><td colspan=\"5\"></td></tr>\n");

                builder.OpenElement(20, "tr");
                builder.AddMarkupContent(21, "<td colspan=\"2\">This Will Update Airshare from github</td>\n");
                OpenCell(builder, 22, "3");
                Button(builder, 24, "Run Sample program", () => RunSample());
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(30, "tr");
                OpenCell(builder, 31, "5");
                Button(builder, 33, "Update AirShare to the Lastest version", () => UpdateAirShare());
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(40, "tr");
                OpenCell(builder, 41, "3");
                Button(builder, 43, "Configure Auto Start on system startup", () => ConfigAutoStart());
                builder.CloseElement();
                OpenCell(builder, 47, "2");
                Button(builder, 49, "Disable", () => DisableAutoStart());
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(60, "tr");
                OpenCell(builder, 61, "3");
                builder.AddContent(63, AirShare.Settings.SystemControlSettings.AutoUpdate ? "AirShare Auto Update from Github is enabled" : "AirShare Auto Update from Github is disabled");
                builder.CloseElement();
                OpenCell(builder, 64, "2");
                Button(builder, 66, "Switch", () => SwitchAutoUpdate());
                builder.CloseElement();
                builder.CloseElement();

                // Sleep commands
                builder.OpenElement(70, "tr");
                OpenCell(builder, 71, "3");
                builder.AddContent(73, LetMeSleepStat);
                builder.CloseElement();
                OpenCell(builder, 74, "2");
                Button(builder, 76, "Switch", () => SwitchLetMeSleep());
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(80, "tr");
                OpenCell(builder, 81, null);
                builder.AddMarkupContent(83, "\n Range 1\n From\n ");
                NumberInput(builder, 84, AirShare.Settings.SystemControlSettings.LetMeSleepStart1, v => AirShare.Settings.SystemControlSettings.LetMeSleepStart1 = v);
                builder.CloseElement();
                OpenCell(builder, 90, null);
                builder.AddMarkupContent(92, "\n To\n ");
                NumberInput(builder, 93, AirShare.Settings.SystemControlSettings.LetMeSleepEnd1, v => AirShare.Settings.SystemControlSettings.LetMeSleepEnd1 = v);
                builder.CloseElement();
                OpenCell(builder, 100, null);
                builder.AddMarkupContent(102, "\n Range 2\n From\n ");
                NumberInput(builder, 103, AirShare.Settings.SystemControlSettings.LetMeSleepStart2, v => AirShare.Settings.SystemControlSettings.LetMeSleepStart2 = v);
                builder.CloseElement();
                OpenCell(builder, 110, null);
                builder.AddMarkupContent(112, "\n To\n ");
                NumberInput(builder, 113, AirShare.Settings.SystemControlSettings.LetMeSleepEnd2, v => AirShare.Settings.SystemControlSettings.LetMeSleepEnd2 = v);
                builder.CloseElement();
                builder.CloseElement();

                // Visibility
                builder.OpenElement(120, "tr");
                OpenCell(builder, 121, null);
                builder.AddMarkupContent(123, "\n Hidden from normal Users\n ");
                NumberInput(builder, 124, AirShare.Settings.SystemControlSettings.LetMeSleepEnd2, v => AirShare.Settings.SystemControlSettings.LetMeSleepEnd2 = v);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(130, "tr");
                builder.AddMarkupContent(131, "<td>Visibility</td>\n");
                OpenCell(builder, 132, "2");
                builder.AddContent(134, AirShare.Settings.SystemControlSettings.Hidden ? "Hidden from Normal Users" : "Visible to Normal Users");
                builder.CloseElement();
                OpenCell(builder, 135, "2");
                Button(builder, 137, "Switch", () => SwitchVisibility());
                builder.CloseElement();
                builder.CloseElement();

                // Monitor saving screenshots
                builder.OpenElement(150, "tr");
                builder.AddMarkupContent(151, "<td>Monitor - Saves screenshots</td>\n");
                OpenCell(builder, 152, "2");
                builder.AddContent(154, AirShare.Settings.SystemControlSettings.Monitor ? "Monitoring" : "Not Monitoring");
                builder.CloseElement();
                OpenCell(builder, 155, "1");
                Button(builder, 157, "Switch", () => SwitchMonitor());
                builder.CloseElement();
                OpenCell(builder, 161, "1");
                Button(builder, 163, "Test", () => TestMonitor());
                builder.CloseElement();
                builder.CloseElement();

                // ngrok calls
                builder.OpenElement(170, "tr");
                OpenCell(builder, 171, null);
                Button(builder, 173, "Setup ngrok", () => SetupNgrok());
                builder.CloseElement();
                OpenCell(builder, 177, "2");
                TextInput(builder, 179, TxtNgrokAuth, v => TxtNgrokAuth = v);
                builder.CloseElement();
                OpenCell(builder, 184, null);
                Button(builder, 186, BtnNgrokAuth, () => AuthNgrok());
                builder.CloseElement();
                OpenCell(builder, 190, null);
                Button(builder, 192, "Force Start ngrok", () => StartNgrok());
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(200, "tr");
                OpenCell(builder, 201, "2");
                builder.AddContent(203, AirShare.Settings.SystemControlSettings.PublicServer ? "Public server is enabled" + (AirShare.Settings.SystemControlSettings.BroadcastPublicServer ? " and Broadcasted" : " but not Broadcasted") : "Public server is disabled");
                builder.CloseElement();
                OpenCell(builder, 204, null);
                Button(builder, 206, "Switch public server", () => SwitchPublicServer());
                builder.CloseElement();
                OpenCell(builder, 210, null);
                Button(builder, 212, "Switch Broadcasting", () => SwitchBroadcastPublicServer());
                builder.CloseElement();
                OpenCell(builder, 216, null);
                Button(builder, 218, "View", () => ViewPublicServerLog());
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(230, "\n    <br>\n    <br>\n    <br>\n\n\n    ");
                TextArea(builder, 231, "ProgOut", ProgOut, v => ProgOut = v);
                builder.AddMarkupContent(239, "\n    ");
                TextArea(builder, 240, "ProgErr", ProgErr, v => ProgErr = v);
            }
        }

        private void OpenCell(RenderTreeBuilder builder, int seq, string colspan)
        {
            builder.OpenElement(seq, "td");
            if (colspan != null)
                builder.AddAttribute(seq + 1, "colspan", colspan);
        }

        private void Button(RenderTreeBuilder builder, int seq, string value, Action click)
        {
            builder.OpenElement(seq, "input");
            builder.AddAttribute(seq + 1, "type", "button");
            builder.AddAttribute(seq + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, click));
            builder.AddAttribute(seq + 3, "value", value);
            builder.CloseElement();
        }

        private void NumberInput(RenderTreeBuilder builder, int seq, int value, Action<int> setter)
        {
            builder.OpenElement(seq, "input");
            builder.AddAttribute(seq + 1, "class", "form-control");
            builder.AddAttribute(seq + 2, "type", "number");
            builder.AddAttribute(seq + 3, "value", BindConverter.FormatValue(value, CultureInfo.InvariantCulture));
            builder.AddAttribute(seq + 4, "onchange", EventCallback.Factory.CreateBinder(this, v => { setter(v); SaveSystemControlSettings(); }, value, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
        }

        private void TextInput(RenderTreeBuilder builder, int seq, string value, Action<string> setter)
        {
            builder.OpenElement(seq, "input");
            builder.AddAttribute(seq + 1, "class", "form-control");
            builder.AddAttribute(seq + 2, "type", "text");
            builder.AddAttribute(seq + 3, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(seq + 4, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
        }

        private void TextArea(RenderTreeBuilder builder, int seq, string name, string value, Action<string> setter)
        {
            builder.OpenElement(seq, "textarea");
            builder.AddAttribute(seq + 1, "class", "form-control");
            builder.AddAttribute(seq + 2, "name", name);
            builder.AddAttribute(seq + 3, "cols", "40");
            builder.AddAttribute(seq + 4, "rows", "20");
            builder.AddAttribute(seq + 5, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(seq + 6, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            Failed = false;

            usr = Userdata.Auth();

            if (usr == null)
            {
                msg = ""; authed = false;
            }
            else
            {

                base.OnInitialized();

            }

        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await TryAuth();
            }
        }

        async Task TryAuth()
        {
            if (!authed)
            {


                string p = await JSRuntime.InvokeAsync<string>("GetCookie", "ut");
                if (p != null)
                {
                    User usr = Core.AuthToken(p);
                    if (usr != null)
                    {
                        this.usr = usr;
                        if (usr.Lvl >= UserLevel.root)
                        {
                            Userdata.Token = this.usr.Token(0);
                            Core.Log("Settings Success : Auth Token cookie");
                            ResetDefault();
                            StateHasChanged();
                        }
                        else
                        {
                            msg = "You are not an Admin";
                            NavMan.NavigateTo("/signout", true);
                        }
                    }
                    else
                    { Core.Log("Settings Failed : Auth Token cookie"); NavMan.NavigateTo("/?Settings", true); }
                }
                else
                { Core.Log("Settings Failed : Auth Token cookie"); NavMan.NavigateTo("/?Settings", true); }
            }


        }
        private void ResetDefault()
        {
            authed = true;
            Failed = false;
        }
        private void RunSample()
        {
            try
            {
                ProgOut = "";
                ProgErr = "";
                var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };

                msg = ProgramMgr.RunSample(start) ? "Program Started" : "Program starting failed";
                StateHasChanged();
            }
            catch (Exception e) { msg = e.Message; }
        }
        private void TestMonitor()
        {
            try
            {
                ProgOut = "";
                ProgErr = "";
                var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };

                msg = ProgramMgr.Monitor(start) ? "Program Started" : "Program starting failed";
                StateHasChanged();
            }
            catch (Exception e) { msg = e.Message; }
        }


        async void ProgOutRec(string S)
        {
            ProgOut = S + Environment.NewLine + ProgOut;
            await InvokeAsync(StateHasChanged);
        }
        async void ProgErrRec(string S)
        {
            ProgErr = S + Environment.NewLine + ProgErr;
            await InvokeAsync(StateHasChanged);
        }
        private void UpdateAirShare()
        {
            ProgOut = "";
            ProgErr = "";
            var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };
            msg = ProgramMgr.UpdateCodeBase(start) ? "Updating" : "Program starting failed";

            StateHasChanged();
        }
        public void SwitchLetMeSleep()
        {
            AirShare.Settings.SystemControlSettings.LetMeSleep = !AirShare.Settings.SystemControlSettings.LetMeSleep;
            SaveSystemControlSettings();
        }

        public void SaveSystemControlSettings() => AirShare.Settings.SaveSystemControlSettings();

        public void SwitchAutoUpdate()
        {
            AirShare.Settings.SystemControlSettings.AutoUpdate = !AirShare.Settings.SystemControlSettings.AutoUpdate;
            SaveSystemControlSettings();

        }
        public void SwitchVisibility()
        {
            AirShare.Settings.SystemControlSettings.Hidden = !AirShare.Settings.SystemControlSettings.Hidden;
            SaveSystemControlSettings();
            Core.ConfigureVisibility();
        }
        public void SwitchMonitor()
        {
            AirShare.Settings.SystemControlSettings.Monitor = !AirShare.Settings.SystemControlSettings.Monitor;
            SaveSystemControlSettings();


        }
        public async void SwitchPublicServer()
        {
            AirShare.Settings.SystemControlSettings.PublicServer = !AirShare.Settings.SystemControlSettings.PublicServer;
            SaveSystemControlSettings();
            if (AirShare.Settings.SystemControlSettings.PublicServer) {
                await ProgramMgr.UpdateInternetServer(true);
            }

        }
        public async void SwitchBroadcastPublicServer()
        {
            AirShare.Settings.SystemControlSettings.BroadcastPublicServer = !AirShare.Settings.SystemControlSettings.BroadcastPublicServer;
            SaveSystemControlSettings();
            if (AirShare.Settings.SystemControlSettings.PublicServer) {
                await ProgramMgr.UpdateInternetServer(true);
            }

        }
        public async void ViewPublicServerLog()
        {
            await ProgramMgr.UpdateInternetServer(true);
            ProgOut = AirShare.Settings.SystemControlSettings.PublicServerInfo;
            StateHasChanged();

        }
        public void SetupNgrok()
        {
            try
            {
                ProgOut = "";
                ProgErr = "";
                var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };

                msg = ProgramMgr.SetupNGROK(start) ? "SetupNGROK Started" : "SetupNGROK starting failed";
                StateHasChanged();
            }
            catch (Exception e) { msg = e.Message; }
        }
        public void AuthNgrok()
        {
            try
            {
                ProgOut = "";
                ProgErr = "";
                if (!String.IsNullOrEmpty(TxtNgrokAuth))
                {
                    var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };

                    msg = ProgramMgr.AuthNGROK(start,TxtNgrokAuth) ? "AuthNGROK Started" : "AuthNGROK starting failed";
                }
                else
                {
                    var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };

                    msg = ProgramMgr.DeauthNGROK(start) ? "DeauthNGROK Started" : "DeauthNGROK starting failed";
                }
                StateHasChanged();
            }
            catch (Exception e) { msg = e.Message; }
        }
        public void StartNgrok()
        {
            try
            {
                ProgOut = "";
                ProgErr = "";
                var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };

                msg = ProgramMgr.StartNGROK(start) ? "StartNGROK Started" : "StartNGROK starting failed";
                StateHasChanged();
            }
            catch (Exception e) { msg = e.Message; }
        }
        public void ConfigAutoStart()
        {
            ProgOut = "";
            ProgErr = "";
            var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };
            msg = ProgramMgr.ConfigAutoStart(start) ? "Configuring" : "Program starting failed";

            StateHasChanged();
        }
        public void DisableAutoStart()
        {
            ProgOut = "";
            ProgErr = "";
            var start = new ProgramIO() { OutputRec = ProgOutRec, ErrorRec = ProgErrRec };
            msg = ProgramMgr.DisableAutoStart(start) ? "Configuring" : "Program starting failed";

            StateHasChanged();
        }
    }
}
