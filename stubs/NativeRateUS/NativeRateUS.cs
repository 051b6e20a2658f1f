// Stand-in for the native "rate this app" dialog plugin (NativeRateUS, MESSAGE_STATE): no device here, so the
// dialog stays open until the host answers for the player (NativeRateUS.Current.Answer).
using RSG;

public enum MESSAGE_STATE
{
    RATED,
    DECLINED,
    LATER
}

public class NativeRateUS
{
    /// <summary>The dialog on screen, waiting for the host's answer; null when none is open.</summary>
    public static NativeRateUS Current { get; private set; }

    public string Title { get; private set; }

    public string Message { get; private set; }

    public string AppLink { get; private set; }

    private Promise<MESSAGE_STATE> _answer;

    public NativeRateUS(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public void SetAppLink(string appLink)
    {
        AppLink = appLink;
    }

    /// <summary>Opens the dialog; resolves with the player's answer.</summary>
    public IPromise<MESSAGE_STATE> InitRateUS()
    {
        _answer = new Promise<MESSAGE_STATE>();
        Current = this;
        return _answer;
    }

    /// <summary>The host answers for the player; RATED opens the app link as the device would.</summary>
    public void Answer(MESSAGE_STATE state)
    {
        Current = null;
        if (state == MESSAGE_STATE.RATED && AppLink != null)
            UnityEngine.Application.OpenURL(AppLink);
        _answer.Resolve(state);
    }
}
