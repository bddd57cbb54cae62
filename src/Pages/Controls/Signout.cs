/*
 * Sign-out page at /signout: once rendered, it calls the browser function EraseCookie with "ut"
 * and then forces a full page load of the site root.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace AirShare.Pages.Controls
{
    [Route("/signout")]
    public partial class Signout :ComponentBase
    {

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            await JSRuntime.InvokeVoidAsync("EraseCookie","ut");
            NavMan.NavigateTo("/", true);
        }
    }
}
