/*
 * Serves the messenger page and the privacy page, neither with a model.
 */
using Microsoft.AspNetCore.Mvc;

namespace ZennoriaMessenger.Controllers;

public class HomeController : Controller
{
    public IActionResult Index() => View();

    public IActionResult Privacy() => View();
}
