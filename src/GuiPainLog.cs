namespace ZennoriaMessenger;

// Errors shown in red at the top of the messenger page.
public class GuiPainLog
{
    readonly List<GuiPainLogMessage> _messages = new();

    public void Add(string message)
    {
        lock (_messages) _messages.Add(new GuiPainLogMessage(DateTime.UtcNow, message));
        Recent();
    }

    public List<GuiPainLogMessage> Recent()
    {
        lock (_messages)
        {
            _messages.RemoveAll(m => m.TimeUTC < DateTime.UtcNow.AddMinutes(-1));
            return _messages.ToList();
        }
    }
}

public record GuiPainLogMessage(DateTime TimeUTC, string Message);
