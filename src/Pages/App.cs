using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace AirShare.Pages
{
    // The host page
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<!DOCTYPE html>\n");
            builder.OpenElement(1, "html");
            builder.AddMarkupContent(2, "<head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\"><base href=\"/\"><title>AirShare</title><link rel=\"stylesheet\" href=\"font-awesome/css/font-awesome.min.css\"><link rel=\"stylesheet\" href=\"boxicons/css/boxicons.min.css\"><link rel=\"stylesheet\" href=\"airshare.css\"></head>\n");
            builder.OpenElement(3, "body");
            builder.OpenComponent<Routes>(4);
            builder.AddComponentRenderMode(new InteractiveServerRenderMode(false));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "<script src=\"" + Assets["_framework/blazor.web.js"] + "\"></script><script src=\"airshare.js\"></script>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public class Routes : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            builder.AddComponentParameter(1, "AppAssembly", typeof(App).Assembly);
            builder.AddComponentParameter(2, "Found", (RenderFragment<RouteData>)(routeData => route =>
            {
                route.OpenComponent<RouteView>(0);
                route.AddComponentParameter(1, "RouteData", routeData);
                route.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
