/*
 * Mirrors hidapi's native device-info record for interop, marshalling the text fields as wide
 * strings; next holds the native pointer chaining records.
 */
using System.Runtime.InteropServices;

internal struct hid_device_info
{
    public string path;
    public ushort vendor_id;
    public ushort product_id;
    [MarshalAs(UnmanagedType.LPWStr)] public string serial_number;
    public ushort release_number;
    [MarshalAs(UnmanagedType.LPWStr)] public string manufacturer_string;
    [MarshalAs(UnmanagedType.LPWStr)] public string product_string;
    public ushort usage_page;
    public ushort usage;
    public int interface_number;
    public System.IntPtr next;
}
