// Stand-in for UniWebView's UniWebViewMessage: a "scheme://path?query" message sent by a page; the plug-in's enums are in the game's UniWebViewMessage.cs.
using System;

public struct UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage)
    {
        RawMessage = rawMessage;

        string rest = rawMessage ?? "";
        int schemeEnd = rest.IndexOf("://", StringComparison.Ordinal);
        if (schemeEnd >= 0) rest = rest.Substring(schemeEnd + 3);
        int queryStart = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(queryStart >= 0 ? rest.Substring(0, queryStart) : rest).TrimEnd('/');
    }

    public string RawMessage { get; private set; }
    public string Path { get; private set; }
}
