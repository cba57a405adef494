using System;

/// <summary>
/// Readonly fields make each value fixed once created.
/// </summary>
internal struct AdapterInfo
{
    readonly int index;
    readonly IntPtr handle;
    readonly string name;

    public AdapterInfo(int index, IntPtr handle, string name) { this.index = index; this.handle = handle; this.name = name; }
    public int GetIndex() { return index; }
    public IntPtr GetHandle() { return handle; }
    public string GetName() { return name; }

    public override string ToString()
    {
        // The format string has no placeholders, so every adapter prints the same text and the
        // arguments are ignored.
        return string.Format("DesignerInput", GetIndex(), GetHandle(), GetName());
    }
}
