/*
 * Keeps error texts for one minute behind a lock on the list. Old entries are pruned whenever one
 * is added or read, so no timer is needed.
 */
namespace ZennoriaMessenger;

// Errors shown in red at the top of the messenger page.
public class GuiPainLog
{
    readonly List<GuiPainLogMessage> _messages = new();

    public void Add(string message)
    {
        lock (_messages)
        {
            ForgetOld();
            _messages.Add(new GuiPainLogMessage(DateTime.UtcNow, message));
        }
    }

    public List<GuiPainLogMessage> Recent()
    {
        lock (_messages)
        {
            ForgetOld();
            return _messages.ToList();
        }
    }

    void ForgetOld() => _messages.RemoveAll(m => m.TimeUTC < DateTime.UtcNow.AddMinutes(-1));
}

public record GuiPainLogMessage(DateTime TimeUTC, string Message);
