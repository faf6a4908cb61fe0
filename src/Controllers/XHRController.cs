/*
 * Returns JSON snapshots of accounts, contacts and messages, sends messages through Messenger and
 * passes on recent GuiPainLog errors. Anything that walks the users' lists takes the lock on
 * messenger.Users, so the UDP receive path can't change them mid-read.
 */
using Microsoft.AspNetCore.Mvc;

namespace ZennoriaMessenger.Controllers;

// The JSON API that the messenger page polls.
public class XHRController(Messenger messenger, GuiPainLog painLog) : Controller
{
    public IActionResult LocalUsersAndContacts()
    {
        // ToList runs inside the lock, so the projection is complete before any datagram can
        // change the lists.
        lock (messenger.Users)
            return Json(messenger.Users.Select(u => new
            {
                u.Id,
                u.UserAliasID,
                u.IsConnected,
                u.ContainsUnreadMessages,
                Contacts = u.Contacts.Select(c => new { c.Id, c.UserAliasID, c.ContainsUnreadMessages }).ToList()
            }).ToList());
    }

    public IActionResult Messages(int contactId, int localUserId)
    {
        lock (messenger.Users)
        {
            var c = messenger.Contact(localUserId, contactId);
            if (c == null) return NotFound();
            // Fetching the messages counts as reading them, so the unread flag is cleared. The
            // version is returned with them so the client can compare it with later
            // MessagesVersion polls.
            c.ContainsUnreadMessages = false;
            return Json(new { messagesVersion = c.MessagesVersion, messages = c.Messages.ToList() });
        }
    }

    public IActionResult MessagesVersion(int contactId, int localUserId)
    {
        var c = messenger.Contact(localUserId, contactId);
        return c == null ? NotFound() : Json(new { messagesVersion = c.MessagesVersion });
    }

    public IActionResult SendMessage(int contactId, int localUserId, string message)
    {
        var error = messenger.SendMessage(localUserId, contactId, message);
        return error == null ? Json(new { success = true }) : Json(new { success = false, errorDescription = error });
    }

    public IActionResult RecentGuiPainLogMessages() => Json(painLog.Recent());
}
