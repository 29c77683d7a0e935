// Stand-in for the NativeShare plugin (the phone's share sheet): Share prints what would be shared.
using System;
using System.Collections.Generic;

public class NativeShare
{
    string subject = string.Empty;
    string title = string.Empty;
    string text = string.Empty;
    readonly List<string> files = new List<string>();

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject;
        return this;
    }

    public NativeShare SetTitle(string title)
    {
        this.title = title;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    /// <summary>
    /// Any path is kept here, even one to a missing file, where the plugin drops it and logs an
    /// error.
    /// </summary>
    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public void Share()
    {
        Console.WriteLine($"[share] {subject} | {title} | {text}" + (files.Count > 0 ? " | " + string.Join(", ", files) : string.Empty));
    }
}
