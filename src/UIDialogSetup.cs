using System;

/// <summary>
/// One dialog request: texts, which of them are localisation terms, and the callback.
/// </summary>
public class UIDialogSetup
{
    public string title;
    public string body;
    public string button0;
    public string button1;
    public string button2;
    public UIDialog.LocaliseFlags m_localiseFlags;
    public Action<UIDialog.ButtonPressed> action;
}
