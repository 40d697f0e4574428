// Stand-in for the NativeShare plug-in (the phone's share sheet). Not the plug-in's code: no
// share sheet here, the text handed on is logged and kept.
using UnityEngine;

public class NativeShare
{
    public string Text { get; private set; }

    public NativeShare SetText(string text)
    {
        Text = text;
        return this;
    }

    public void Share() => Debug.Log("[NativeShare] " + Text);
}
