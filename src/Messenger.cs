/*
 * Persists accounts, their UDP ports and confirmed contacts to the JSON data file. Adding a
 * contact sends a ContactRequest under a temporary negative id; the peer answers ContactConfirm,
 * and both sides give the contact a positive id. Messages and Acks then flow per contact. A 2 s
 * timer resends pending requests and unacknowledged messages and retries failed binds. Each socket
 * has its own receive loop, which handles datagrams under the same lock on Users that the
 * controllers take.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZennoriaMessenger;

// The local users with their contacts and messages, and one UDP node per local user.
public class Messenger : IDisposable
{
    /// <summary>
    /// Also the single lock object for all users, contacts and messages; controllers, receive loops
    /// and the timer all lock it.
    /// </summary>
    public readonly List<LocalUser> Users;
    readonly string _dataFile;
    readonly GuiPainLog _painLog;
    readonly Timer _timer;
    /// <summary>
    /// Decremented for each added contact, giving -1, -2 and so on across all users. Negative ids
    /// mark contacts waiting for ContactConfirm and are never saved.
    /// </summary>
    int _lastTemporaryContactId;

    public Messenger(IConfiguration configuration, GuiPainLog painLog)
    {
        _dataFile = configuration["DataFile"];
        _painLog = painLog;
        Users = File.Exists(_dataFile) ? JsonSerializer.Deserialize<List<LocalUser>>(File.ReadAllText(_dataFile)) : new();
        lock (Users) Users.ForEach(Start);
        _timer = new Timer(_ => Resend(), null, 2000, 2000);
    }

    public LocalUser User(int id)
    {
        lock (Users) return Users.Find(u => u.Id == id);
    }

    public Contact Contact(int userId, int contactId)
    {
        lock (Users) return User(userId)?.Contacts.Find(c => c.Id == contactId);
    }

    public void CreateUser(string alias)
    {
        lock (Users)
        {
            // Append(0) makes an empty list give id 1; with ids 1 and 3 the new id is 4.
            var u = new LocalUser { Id = Users.Select(x => x.Id).Append(0).Max() + 1, UserAliasID = alias };
            Users.Add(u);
            Save();
            Start(u);
        }
    }

    public bool DeleteUser(int id)
    {
        lock (Users)
        {
            var u = User(id);
            if (u == null) return false;
            // Stop comes first, so the account's receive loop sees its socket replaced and ends.
            Stop(u);
            Users.Remove(u);
            Save();
            return true;
        }
    }

    public void AddContact(LocalUser u, IPEndPoint remoteEP)
    {
        lock (Users)
        {
            // The alias shows the endpoint text until a ContactConfirm brings the peer's own
            // alias.
            var c = new Contact { Id = --_lastTemporaryContactId, UserAliasID = remoteEP.ToString(), RemoteEP = remoteEP.ToString() };
            u.Contacts.Add(c);
            Send(u, c.RemoteEP, new Datagram("ContactRequest", u.UserAliasID));
        }
    }

    public bool DeleteContact(int userId, int contactId)
    {
        lock (Users)
        {
            // A missing user makes the comparison null > 0, which is false, so this also returns
            // false.
            if (!(User(userId)?.Contacts.RemoveAll(c => c.Id == contactId) > 0)) return false;
            Save();
            return true;
        }
    }

    // Returns the error description, or null when the message is sent.
    public string SendMessage(int userId, int contactId, string text)
    {
        lock (Users)
        {
            var u = User(userId);
            var c = Contact(userId, contactId);
            // The checks run in this order, so an empty text is reported even for an unknown
            // contact. A missing user yields a null contact, so u is non-null by the time
            // IsConnected is read.
            if (string.IsNullOrEmpty(text)) return "the message is empty";
            if (c == null || c.Id < 0) return "unknown or unconfirmed contact";
            if (!u.IsConnected) return "not connected to P2P network";
            var m = new Message { Text = text, IsOutgoing = true, RemoteEP = c.RemoteEP };
            // The message is stored before it is sent; Resend sends it again every 2 s with the
            // same MessageId until an Ack marks it delivered.
            c.Messages.Add(m);
            c.MessagesVersion++;
            Send(u, c.RemoteEP, new Datagram("Message", MessageId: m.MessageId, Text: text));
            return null;
        }
    }

    public void Dispose()
    {
        // Waiting for a running timer callback to finish keeps Resend from opening sockets after
        // Stop has closed them.
        using (var timerStopped = new ManualResetEvent(false))
            if (_timer.Dispose(timerStopped)) timerStopped.WaitOne();
        lock (Users) Users.ForEach(Stop);
    }

    void Start(LocalUser u)
    {
        try
        {
            // With UdpPort 0 the system chooses a free port, which is then saved so the account
            // keeps it across restarts.
            u.Udp = new UdpClient(new IPEndPoint(IPAddress.Any, u.UdpPort));
        }
        catch (SocketException e)
        {
            _painLog.Add($"{u.UserAliasID}: can not bind UDP port {u.UdpPort}: {e.Message}");
            // u.Udp stays unset, and Resend calls Start again on its next tick for accounts that
            // aren't connected.
            return;
        }
        if (u.UdpPort == 0)
        {
            u.UdpPort = ((IPEndPoint)u.Udp.Client.LocalEndPoint).Port;
            Save();
        }
        // Not awaited; the loop runs until Stop or a later Start replaces u.Udp.
        _ = ReceiveLoop(u, u.Udp);
    }

    static void Stop(LocalUser u)
    {
        var udp = u.Udp;
        // Clearing u.Udp before Dispose lets the receive loop tell a deliberate close from a
        // failure.
        u.Udp = null;
        udp?.Dispose();
    }

    async Task ReceiveLoop(LocalUser u, UdpClient udp)
    {
        while (u.Udp == udp)
        {
            try
            {
                var r = await udp.ReceiveAsync();
                lock (Users) Receive(u, r.RemoteEndPoint.ToString(), r.Buffer);
            }
            catch (Exception e)
            {
                // After Stop the pending ReceiveAsync fails; the socket check keeps that expected
                // error out of the log.
                if (u.Udp == udp) _painLog.Add($"{u.UserAliasID}: UDP receive failed: {e.Message}");
            }
        }
    }

    void Receive(LocalUser u, string remoteEP, byte[] datagram)
    {
        // Contacts are matched by the exact sender endpoint text, so the same peer sending from
        // another port counts as a stranger.
        var c = u.Contacts.Find(x => x.RemoteEP == remoteEP);
        try
        {
            var d = JsonSerializer.Deserialize<Datagram>(datagram);
            switch (d?.Type)
            {
                case "ContactRequest":
                    // A request from an unknown endpoint creates a contact and confirms it at
                    // once. A repeated request from a known endpoint only refreshes the alias, and
                    // it is answered again.
                    if (c == null) u.Contacts.Add(c = new Contact { RemoteEP = remoteEP });
                    Confirm(u, c, d.UserAliasID);
                    Send(u, remoteEP, new Datagram("ContactConfirm", u.UserAliasID));
                    break;
                case "ContactConfirm":
                    // Only pending contacts, those with a negative id, accept a confirm; for an
                    // unknown sender the null comparison is false.
                    if (c?.Id < 0) Confirm(u, c, d.UserAliasID);
                    break;
                case "Message":
                    // Messages from strangers or from pending contacts are dropped without an Ack.
                    if (!(c?.Id > 0)) break;
                    if (!c.Messages.Any(m => !m.IsOutgoing && m.MessageId == d.MessageId))
                    {
                        c.Messages.Add(new Message { MessageId = d.MessageId, Text = d.Text, RemoteEP = remoteEP });
                        c.ContainsUnreadMessages = true;
                        c.MessagesVersion++;
                    }
                    // The Ack goes out even for a duplicate, since the sender keeps resending
                    // until an Ack arrives and an earlier one may have been lost.
                    Send(u, remoteEP, new Datagram("Ack", MessageId: d.MessageId));
                    break;
                case "Ack":
                    var sent = c?.Messages.Find(m => m.IsOutgoing && m.MessageId == d.MessageId);
                    // Only the first Ack bumps the version; repeated Acks leave it unchanged.
                    if (sent == null || sent.IsDelivered) break;
                    sent.IsDelivered = true;
                    c.MessagesVersion++;
                    break;
                default:
                    // A JSON null or an unknown Type ends up here and is logged like unparsable
                    // bytes.
                    throw new JsonException("unknown datagram type");
            }
        }
        catch (Exception e)
        {
            _painLog.Add($"{u.UserAliasID}: unreadable datagram from {remoteEP}: {e.Message}");
        }
    }

    void Confirm(LocalUser u, Contact c, string alias)
    {
        // Ids of 0 and below become the maximum over this account's contacts plus one: with ids 1
        // and -3 the confirmed contact gets 2. A positive id is kept.
        if (c.Id <= 0) c.Id = u.Contacts.Select(x => x.Id).Append(0).Max() + 1;
        c.UserAliasID = alias;
        Save();
    }

    // Every 2 s: retries failed binds, sends again pending contact requests and undelivered messages.
    void Resend()
    {
        lock (Users)
            foreach (var u in Users)
            {
                // An account whose bind failed gets a new bind attempt, and nothing is sent for it
                // on this tick.
                if (!u.IsConnected)
                {
                    Start(u);
                    continue;
                }
                foreach (var c in u.Contacts)
                {
                    if (c.Id < 0) Send(u, c.RemoteEP, new Datagram("ContactRequest", u.UserAliasID));
                    // Resending with the same MessageId lets the receiver drop copies it already
                    // stored.
                    foreach (var m in c.Messages.Where(m => m.IsOutgoing && !m.IsDelivered))
                        Send(u, c.RemoteEP, new Datagram("Message", MessageId: m.MessageId, Text: m.Text));
                }
            }
    }

    void Send(LocalUser u, string remoteEP, Datagram d)
    {
        try
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(d, DatagramOptions);
            // Without a socket nothing is sent; endpoint parse errors and socket errors go to the
            // pain log.
            u.Udp?.Send(bytes, bytes.Length, IPEndPoint.Parse(remoteEP));
        }
        catch (Exception e)
        {
            _painLog.Add($"{u.UserAliasID}: can not send to {remoteEP}: {e.Message}");
        }
    }

    /// <summary>
    /// Only confirmed contacts (Id &gt; 0) are written, so pending requests are lost on restart;
    /// every caller holds the Users lock.
    /// </summary>
    void Save() => File.WriteAllText(_dataFile, JsonSerializer.Serialize(
        Users.Select(u => new { u.Id, u.UserAliasID, u.UdpPort, Contacts = u.Contacts.Where(c => c.Id > 0) })));

    /// <summary>
    /// Null fields are left out, so a ContactRequest carries only Type and UserAliasID.
    /// </summary>
    static readonly JsonSerializerOptions DatagramOptions = new() { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

    record Datagram(string Type, string UserAliasID = null, string MessageId = null, string Text = null);
}
