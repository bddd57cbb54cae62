/*
 * Injects the JavaScript runtime and navigation manager that the sign-out page uses to erase the
 * cookie and redirect.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace AirShare.Pages.Controls
{
    public partial class Signout
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private NavigationManager NavMan { get; set; }

    }
}
