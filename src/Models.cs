using System.Net.Sockets;

namespace ZennoriaMessenger;

// Properties are saved in the data file; fields are the runtime state that is not.
public class LocalUser
{
    public int Id { get; set; }
    public string UserAliasID { get; set; }
    public int UdpPort { get; set; }
    public List<Contact> Contacts { get; set; } = new();
    public UdpClient Udp;
    public bool IsConnected => Udp != null;
    public bool ContainsUnreadMessages => Contacts.Any(c => c.ContainsUnreadMessages);
}

// A temporary contact, not yet confirmed by the remote side, has a negative Id and is not saved.
public class Contact
{
    public int Id { get; set; }
    public string UserAliasID { get; set; }
    public string RemoteEP { get; set; }
    public readonly List<Message> Messages = new();
    public bool ContainsUnreadMessages;
    public int MessagesVersion;
}

public class Message
{
    public string MessageId { get; set; } = Guid.NewGuid().ToString();
    public string Text { get; set; }
    public bool IsOutgoing { get; set; }
    public bool IsDelivered { get; set; }
    public DateTime LocalCreationTimeUTC { get; set; } = DateTime.UtcNow;
    public string RemoteEP { get; set; }
}
