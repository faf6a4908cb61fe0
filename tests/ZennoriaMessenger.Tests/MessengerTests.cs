/*
 * Hosts the whole web app in memory through WebApplicationFactory and drives it over HTTP the way
 * the page does. Real UDP sockets on loopback carry the datagrams between accounts, or to a socket
 * the test owns. Form posts first scrape the antiforgery token, XHR calls read JSON, and
 * asynchronous outcomes are polled with Until. A second Start after Stop reads what the first host
 * saved, which is how restarts are tested.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace ZennoriaMessenger.Tests;

// Each test runs the real program on its own data file; accounts in one app are each other's peers over loopback.
public class MessengerTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets a fresh path.
    /// </summary>
    readonly string _dataFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    readonly List<WebApplicationFactory<Program>> _apps = new();

    HttpClient Start()
    {
        var app = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("DataFile", _dataFile));
        _apps.Add(app);
        // Redirects are not followed, so tests can assert the Location header "/" that successful
        // posts return.
        return app.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
    }

    /// <summary>
    /// Disposing the host disposes its singleton Messenger, which stops the timer and closes the
    /// UDP sockets.
    /// </summary>
    void Stop() => _apps[^1].Dispose();

    public void Dispose()
    {
        _apps.ForEach(a => a.Dispose());
        File.Delete(_dataFile);
    }

    static async Task<HttpResponseMessage> Post(HttpClient client, string url, string field = null, string value = null)
    {
        // The GET also sets the antiforgery cookie that the client sends back with the POST. The
        // token from the hidden field must match it, or the filter refuses the form.
        var token = Regex.Match(await client.GetStringAsync(url), "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value;
        var fields = new Dictionary<string, string> { ["__RequestVerificationToken"] = token };
        if (field != null) fields[field] = value;
        return await client.PostAsync(url, new FormUrlEncodedContent(fields));
    }

    static async Task<int> CreateAccount(HttpClient client, string alias)
    {
        var response = await Post(client, "/LocalUsers/Create", "UserAliasID", alias);
        Assert.Equal("/", response.Headers.Location?.ToString());
        // The newest account is last because users are appended; its port is read from its details
        // page.
        return await UdpPort(client, (await Accounts(client)).EnumerateArray().Last().GetProperty("Id").GetInt32());
    }

    static async Task<int> UdpPort(HttpClient client, int accountId) =>
        int.Parse(Regex.Match(await client.GetStringAsync($"/LocalUsers/Details/{accountId}"), @"UDP port: (\d+)").Groups[1].Value);

    static Task<JsonElement> Accounts(HttpClient client) => Get(client, "/XHR/LocalUsersAndContacts");

    static Task<JsonElement> Get(HttpClient client, string url) => client.GetFromJsonAsync<JsonElement>(url);

    static async Task Until(Func<Task<bool>> condition)
    {
        // Up to 100 tries 100 ms apart, about 10 s; the final Assert turns a timeout into a test
        // failure.
        for (var i = 0; i < 100 && !await condition(); i++) await Task.Delay(100);
        Assert.True(await condition());
    }

    static async Task<JsonElement> Contact(HttpClient client, int accountIndex) =>
        (await Accounts(client))[accountIndex].GetProperty("Contacts")[0];

    [Fact]
    public async Task MessengerPageRendersInsideLayout()
    {
        var page = await Start().GetStringAsync("/");
        // These checks show the page is wrapped in the shared layout: title, script tag and
        // account link.
        Assert.Contains("<title>Zennoria Messenger T</title>", page);
        Assert.Contains("<script src=\"/lib/jquery.min.js\"></script>", page);
        Assert.Contains("<a href=\"/LocalUsers/Create\">create new account</a>", page);
    }

    [Fact]
    public async Task PrivacyPageRendersInsideLayout()
    {
        var page = await Start().GetStringAsync("/Home/Privacy");
        Assert.Contains("<title>Privacy Policy</title>", page);
        Assert.Contains("direct UDP channel, without servers", page);
    }

    [Fact]
    public async Task AccountIsCreatedListedConnectedAndDeleted()
    {
        var client = Start();
        Assert.True(await CreateAccount(client, "alice") > 0);
        var account = (await Accounts(client))[0];
        Assert.Equal("alice", account.GetProperty("UserAliasID").GetString());
        Assert.True(account.GetProperty("IsConnected").GetBoolean());
        Assert.Contains("connected to P2P network", await client.GetStringAsync("/LocalUsers/Details/1"));

        Assert.Equal("/", (await Post(client, "/LocalUsers/Delete/1")).Headers.Location?.ToString());
        Assert.Equal(0, (await Accounts(client)).GetArrayLength());
        // Saving an empty user list writes "[]".
        Assert.Equal("[]", File.ReadAllText(_dataFile));
    }

    [Fact]
    public async Task EmptyAliasShowsTheFormAgain()
    {
        var client = Start();
        // A single space passes the form but fails IsNullOrWhiteSpace, so the form comes back with
        // status 200.
        var response = await Post(client, "/LocalUsers/Create", "UserAliasID", " ");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("Please enter the alias", await response.Content.ReadAsStringAsync());
        Assert.Equal(0, (await Accounts(client)).GetArrayLength());
    }

    [Fact]
    public async Task UnreadableDatagramGoesToGuiPainLog()
    {
        var client = Start();
        var port = await CreateAccount(client, "alice");
        using var peer = new UdpClient();
        // Four bytes that aren't JSON make deserialization throw in Receive, which logs it with
        // the account's alias.
        peer.Send("junk"u8.ToArray(), 4, new IPEndPoint(IPAddress.Loopback, port));
        await Until(async () => (await Get(client, "/XHR/RecentGuiPainLogMessages")).ToString().Contains("alice: unreadable datagram"));
    }

    [Fact]
    public async Task ContactIsConfirmedAndMessagesAreDeliveredOnce()
    {
        var client = Start();
        var alicePort = await CreateAccount(client, "alice");
        var bobPort = await CreateAccount(client, "bob");
        // Account 1 (alice) adds bob's port. Bob confirms, and both sides end up with contact id
        // 1, which the URLs below rely on.
        Assert.Equal("/", (await Post(client, "/Contacts/Add/1", "RemoteEP", $"127.0.0.1:{bobPort}")).Headers.Location?.ToString());
        await Until(async () => (await Contact(client, 0)).GetProperty("Id").GetInt32() > 0);
        Assert.Equal("bob", (await Contact(client, 0)).GetProperty("UserAliasID").GetString());
        Assert.Equal("alice", (await Contact(client, 1)).GetProperty("UserAliasID").GetString());
        Assert.Contains($"\"RemoteEP\":\"127.0.0.1:{bobPort}\"", File.ReadAllText(_dataFile));

        Assert.True((await Get(client, "/XHR/SendMessage?contactId=1&localUserId=1&message=hi%20bob")).GetProperty("success").GetBoolean());
        await Until(async () => (await Get(client, "/XHR/Messages?contactId=1&localUserId=1")).GetProperty("messages")[0].GetProperty("IsDelivered").GetBoolean());
        // One increment for the send and one for the Ack give 2.
        Assert.Equal(2, (await Get(client, "/XHR/MessagesVersion?contactId=1&localUserId=1")).GetProperty("messagesVersion").GetInt32());

        // Bob hasn't fetched his messages yet; the next call does, and that clears the flag
        // checked further down.
        Assert.True((await Accounts(client))[1].GetProperty("ContainsUnreadMessages").GetBoolean());
        var received = (await Get(client, "/XHR/Messages?contactId=1&localUserId=2")).GetProperty("messages");
        Assert.Equal(1, received.GetArrayLength());
        Assert.Equal("hi bob", received[0].GetProperty("Text").GetString());
        Assert.False(received[0].GetProperty("IsOutgoing").GetBoolean());
        Assert.Equal($"127.0.0.1:{alicePort}", received[0].GetProperty("RemoteEP").GetString());
        Assert.False((await Contact(client, 1)).GetProperty("ContainsUnreadMessages").GetBoolean());

        Assert.Contains("confirmed by remote side", await client.GetStringAsync("/Contacts/Details?userId=1&contactId=1"));
        Assert.Equal("/", (await Post(client, "/Contacts/Delete?userId=1&contactId=1")).Headers.Location?.ToString());
        Assert.Equal(0, (await Accounts(client))[0].GetProperty("Contacts").GetArrayLength());
        Assert.DoesNotContain($"127.0.0.1:{bobPort}", File.ReadAllText(_dataFile));
    }

    [Fact]
    public async Task DatagramRulesWithAForeignPeer()
    {
        var client = Start();
        var alice = new IPEndPoint(IPAddress.Loopback, await CreateAccount(client, "alice"));
        // Binding first gives the peer a fixed endpoint that alice can answer and match to a
        // contact.
        using var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        async Task<string> Exchange(string datagram)
        {
            peer.Send(Encoding.UTF8.GetBytes(datagram), alice);
            return Encoding.UTF8.GetString((await peer.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5))).Buffer);
        }

        // Sent while the peer is still a stranger, so alice drops it without an Ack and the next
        // datagram read is the ContactConfirm.
        peer.Send("{\"Type\":\"Message\",\"MessageId\":\"m0\",\"Text\":\"from a stranger\"}"u8.ToArray(), alice);
        Assert.Contains("\"Type\":\"ContactConfirm\",\"UserAliasID\":\"alice\"", await Exchange("{\"Type\":\"ContactRequest\",\"UserAliasID\":\"peer\"}"));
        Assert.Equal("peer", (await Contact(client, 0)).GetProperty("UserAliasID").GetString());

        var message = "{\"Type\":\"Message\",\"MessageId\":\"m1\",\"Text\":\"hello\"}";
        Assert.Contains("\"Type\":\"Ack\",\"MessageId\":\"m1\"", await Exchange(message));
        // The repeated m1 is acknowledged again but stored only once, as the single message below
        // shows.
        Assert.Contains("\"Type\":\"Ack\",\"MessageId\":\"m1\"", await Exchange(message));
        var messages = (await Get(client, "/XHR/Messages?contactId=1&localUserId=1")).GetProperty("messages");
        Assert.Equal("hello", Assert.Single(messages.EnumerateArray()).GetProperty("Text").GetString());
    }

    [Fact]
    public async Task UnansweredContactStaysTemporaryAndBadInputIsRefused()
    {
        var client = Start();
        await CreateAccount(client, "alice");
        foreach (var address in new[] { "", "nonsense", "127.0.0.1" })
            Assert.Contains("Please enter the address", await (await Post(client, "/Contacts/Add/1", "RemoteEP", address)).Content.ReadAsStringAsync());
        // Nothing in the test answers on port 9; the 2.5 s wait lets at least one Resend repeat
        // the request unanswered.
        await Post(client, "/Contacts/Add/1", "RemoteEP", "127.0.0.1:9");
        await Task.Delay(2500);
        var contact = await Contact(client, 0);
        Assert.True(contact.GetProperty("Id").GetInt32() < 0);
        Assert.Equal("127.0.0.1:9", contact.GetProperty("UserAliasID").GetString());
        Assert.Contains("not confirmed", await client.GetStringAsync($"/Contacts/Details?userId=1&contactId={contact.GetProperty("Id")}"));

        // contactId 5 with an empty text shows that emptiness is checked before the contact.
        foreach (var (query, error) in new[] { ($"contactId={contact.GetProperty("Id")}&message=x", "unconfirmed"), ("contactId=5&message=x", "unknown"), ("contactId=5&message=", "empty") })
            Assert.Contains(error, (await Get(client, $"/XHR/SendMessage?localUserId=1&{query}")).GetProperty("errorDescription").GetString());
    }

    [Fact]
    public async Task RestartKeepsAccountsPortsAndContactsButNotMessages()
    {
        var client = Start();
        var alicePort = await CreateAccount(client, "alice");
        var bobPort = await CreateAccount(client, "bob");
        // Bob (account 2) adds alice, so alice's contact 1 is bob and the message below goes from
        // alice to bob.
        await Post(client, "/Contacts/Add/2", "RemoteEP", $"127.0.0.1:{alicePort}");
        await Until(async () => (await Contact(client, 1)).GetProperty("Id").GetInt32() == 1);
        await Get(client, "/XHR/SendMessage?contactId=1&localUserId=1&message=hi");
        Stop();

        // The stopped program closes its sockets on its own thread: wait for bob's port to be free, then hold it.
        UdpClient blocker = null;
        // After 50 failed tries the exception is no longer caught, and the test fails.
        for (var i = 0; blocker == null; i++)
            try { blocker = new UdpClient(new IPEndPoint(IPAddress.Any, bobPort)); }
            catch (SocketException) when (i < 50) { await Task.Delay(100); }
        client = Start();
        // Alice's port comes from the data file, so she binds the same port again.
        Assert.Equal(alicePort, await UdpPort(client, 1));
        Assert.Contains("connecting to P2P network", await client.GetStringAsync("/LocalUsers/Details/2"));
        Assert.Contains("bob: can not bind UDP port", (await Get(client, "/XHR/RecentGuiPainLogMessages")).ToString());
        Assert.Contains("not connected", (await Get(client, "/XHR/SendMessage?contactId=1&localUserId=2&message=x")).GetProperty("errorDescription").GetString());
        // The restarted host has no messages for alice's contact.
        Assert.Equal(0, (await Get(client, "/XHR/Messages?contactId=1&localUserId=1")).GetProperty("messages").GetArrayLength());

        blocker.Dispose();
        // Freeing the port lets Resend's next bind attempt for bob succeed.
        await Until(async () => (await Accounts(client))[1].GetProperty("IsConnected").GetBoolean());
        // Bob got his saved port back, and his contact kept alice's alias from the file.
        Assert.Equal(bobPort, await UdpPort(client, 2));
        Assert.Equal("alice", (await Contact(client, 1)).GetProperty("UserAliasID").GetString());
    }
}
