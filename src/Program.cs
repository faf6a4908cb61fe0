/*
 * Builds the web host. Every controller goes through the antiforgery filter, JSON keeps C#
 * property names, and GuiPainLog and Messenger are singletons, so all requests share one set of
 * users and sockets.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Razor.Hosting;
using ZennoriaMessenger;

[assembly: RazorCompiledItem(typeof(AspNetCore.Views_Home_Index), "mvc.1.0.view", "/Views/Home/Index.cshtml")]
[assembly: RazorCompiledItem(typeof(AspNetCore.Views_Home_Privacy), "mvc.1.0.view", "/Views/Home/Privacy.cshtml")]

var builder = WebApplication.CreateBuilder(args);
// The filter checks tokens only on unsafe methods such as POST, so the GET-based XHR calls need
// none. The null naming policy keeps names like "Id" and "UserAliasID" as they are.
builder.Services.AddControllersWithViews(o => o.Filters.Add(new AutoValidateAntiforgeryTokenAttribute()))
    .AddJsonOptions(o => o.JsonSerializerOptions.PropertyNamingPolicy = null);
builder.Services.AddSingleton<GuiPainLog>();
builder.Services.AddSingleton<Messenger>();

var app = builder.Build();
app.Services.GetRequiredService<Messenger>(); // loads the data file and starts the UDP nodes
app.UseStaticFiles();
app.UseRouting();
app.MapDefaultControllerRoute();
app.Run();
