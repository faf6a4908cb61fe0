/*
 * Creates, shows and deletes local accounts through the shared Messenger. The GET and POST of
 * Create and Delete pair a form page with the action that changes state.
 */
using Microsoft.AspNetCore.Mvc;

namespace ZennoriaMessenger.Controllers;

public class LocalUsersController(Messenger messenger) : Controller
{
    public IActionResult Create() => View();

    [HttpPost]
    public IActionResult Create(string userAliasID)
    {
        // Whitespace-only input such as " " is refused; any other alias is stored trimmed.
        if (string.IsNullOrWhiteSpace(userAliasID))
        {
            ViewData["Error"] = "Please enter the alias of the new account";
            return View();
        }
        messenger.CreateUser(userAliasID.Trim());
        return Redirect("/");
    }

    public IActionResult Details(int id) => LocalUserView(id);

    public IActionResult Delete(int id) => LocalUserView(id);

    [HttpPost, ActionName("Delete")]
    public IActionResult DeleteConfirmed(int id) => messenger.DeleteUser(id) ? Redirect("/") : NotFound();

    IActionResult LocalUserView(int id)
    {
        var u = messenger.User(id);
        return u == null ? NotFound() : View(u);
    }
}
