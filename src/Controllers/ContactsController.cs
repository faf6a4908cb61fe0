/*
 * Lets a local account add a contact by IP:port and show or delete a contact. Every action looks
 * the account or contact up through the shared Messenger and answers 404 when it is gone.
 */
using System.Net;
using Microsoft.AspNetCore.Mvc;

namespace ZennoriaMessenger.Controllers;

public class ContactsController(Messenger messenger) : Controller
{
    public IActionResult Add(int id) => messenger.User(id) == null ? NotFound() : View();

    [HttpPost]
    public IActionResult Add(int id, string remoteEP)
    {
        var u = messenger.User(id);
        if (u == null) return NotFound();
        if (!IPEndPoint.TryParse(remoteEP ?? "", out var ep) || ep.Port == 0)
        {
            ViewData["Error"] = "Please enter the address of the contact as IP:port";
            return View();
        }
        messenger.AddContact(u, ep);
        return Redirect("/");
    }

    public IActionResult Details(int userId, int contactId) => ContactView(userId, contactId);

    public IActionResult Delete(int userId, int contactId) => ContactView(userId, contactId);

    /// <summary>
    /// The GET Delete only shows the confirmation page; this POST shares its action name and is the
    /// one that removes the contact.
    /// </summary>
    [HttpPost, ActionName("Delete")]
    public IActionResult DeleteConfirmed(int userId, int contactId) => messenger.DeleteContact(userId, contactId) ? Redirect("/") : NotFound();

    IActionResult ContactView(int userId, int contactId)
    {
        var c = messenger.Contact(userId, contactId);
        return c == null ? NotFound() : View(c);
    }
}
