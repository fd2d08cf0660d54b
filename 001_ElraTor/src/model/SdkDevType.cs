namespace ElraTor.model
{
    /// <summary>
    /// A device's kind, as config.ini names it under the section and key that
    /// Utilities.GetModelType reads.
    /// </summary>
    public enum SdkDevType
    {
        NotSupport,
        Mouse,
        Keyboard,
        Headset,
        Earbuds,
        Dongle
    }

    /// <summary>
    /// How a device is connected: USB cable, Bluetooth, LE Audio or a dongle.
    /// </summary>
    public enum ModelConnMode
    {
        UNKNOWN,
        USB,
        BT,
        LEAUDIO,
        DG
    }
}
