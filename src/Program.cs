using System;
using System.IO;
using System.Text;
using AirShare;
using AirShare.Pages;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddScoped<UserData>();

var app = builder.Build();
// The css and fonts folders of the icon packages in node_modules
foreach (string folder in new[] { "font-awesome/css", "font-awesome/fonts", "boxicons/css", "boxicons/fonts" })
{
    app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules", folder)), RequestPath = "/" + folder });
}
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.MapGet("OpenFile/{name}", (HttpContext context) => SendFile(context, true));
app.MapGet("OpenStream/{name}", (HttpContext context) => SendFile(context, false));
app.MapGet("PlayVideo/{name}", (HttpContext context) => SendFile(context, false));
app.MapGet("PlayAudio/{name}", (HttpContext context) => SendFile(context, false));
app.MapGet("hlnk/{name}", (HttpContext context) => HashLinks.Use(Query(context)) switch
{
    string file when File.Exists(file) => Results.File(file, "application/octet-stream", Path.GetFileName(file)),
    HashedDirectory dir => Results.File(Encoding.UTF8.GetBytes(dir.Script()), "application/octet-stream", dir.FileName),
    _ => Results.NotFound()
});

Core.ConfigureVisibility();
ProgramMgr.AppDir = app.Environment.ContentRootPath;
ProgramMgr.NgrokApi = app.Configuration["NgrokApi"];
ProgramMgr.BroadcastUrl = app.Configuration["BroadcastUrl"];
ProgramMgr.AppUrls = app.Urls;
ProgramMgr.StartTimer();
app.Run();

static string Query(HttpContext context) => Uri.UnescapeDataString(context.Request.QueryString.Value?.TrimStart('?') ?? "");

// The file of the query's path, for a user of the ut cookie who may read it
static IResult SendFile(HttpContext context, bool download)
{
    string path = Query(context);
    User usr = context.Request.Cookies.TryGetValue("ut", out string token) ? Core.AuthToken(token) : null;
    if (usr == null)
    {
        return Results.Unauthorized();
    }
    if (!usr.Validate(path, FSPermission.Read))
    {
        return Results.StatusCode(StatusCodes.Status403Forbidden);
    }
    if (!File.Exists(path))
    {
        return Results.NotFound();
    }
    if (download)
    {
        return Results.File(path, "application/octet-stream", Path.GetFileName(path), enableRangeProcessing: true);
    }
    new FileExtensionContentTypeProvider().TryGetContentType(path, out string type);
    return Results.File(path, type ?? "text/plain", enableRangeProcessing: true);
}
