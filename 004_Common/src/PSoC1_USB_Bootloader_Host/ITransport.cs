namespace PSoC1_USB_Bootloader_Host
{
    /// <summary>
    /// The transmitting part of IBootLoader
    /// </summary>
    public interface ITransport
    {
        /// <summary>
        /// Connect to the device
        /// </summary>
        /// <param name="Path">Device's URL</param>
        /// <returns>true if successful, otherwise it'll return false</returns>
        bool ConnectToUSBDevice(string Path);

        /// <summary>
        /// Disconnect with the device
        /// </summary>
        /// <returns>true if successful, otherwise it'll return false</returns>
        bool DisconnectFromUSBDevice();

        /// <summary>
        /// Write the Data to the device
        /// </summary>
        /// <param name="dataPkt">The data sent to the device</param>
        /// <returns>true if successful, otherwise it'll return false</returns>
        bool WriteData(ref byte[] dataPkt);

        /// <summary>
        /// Read the Data from the Device
        /// </summary>
        /// <param name="statusPacket">The returned data</param>
        /// <returns>true if successful, otherwise it'll return false</returns>
        bool ReadData(out byte[] statusPacket);

    }
}
