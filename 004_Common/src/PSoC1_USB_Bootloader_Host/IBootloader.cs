namespace PSoC1_USB_Bootloader_Host
{
    /// <summary>
    /// Describes the steps of the updating the firmware process
    /// </summary>
    public enum Steps
    {
        /// <summary>
        /// Listed in the order an update runs, from parsing the file through disconnecting from
        /// USB.
        /// </summary>
        PARSEDDLD,
        CONNECTTOUSB,
        ENTERBOOTLOADER,
        PROGRAM,
        EXITBOOTLOADER,
        DISCONNECTFROMUSB
    }

    /// <summary>
    /// Describes the updating packets sent to the device
    /// </summary>
    public enum Packets
    {
        /// <summary>
        /// Direction of a packet reported through OnSendPacket.
        /// </summary>
        IN,
        OUT
    }

    /// <summary>
    /// Event to notify the sending packet and the mode of transmission
    /// </summary>
    /// <param name="packet"></param>
    /// <param name="data"></param>
    public delegate void UpdatingPacketsHandler(Packets packet, byte[] data);

    /// <summary>
    /// Event to notify which step the updating is on
    /// </summary>
    /// <param name="STEP"></param>
    /// <param name="result"></param>
    public delegate void UpdatingStatusHandler(Steps STEP, object[] result);

    /// <summary>
    /// Provide Functions to update firmware to the device which uses the USBFX2 programmer project
    /// </summary>
    public interface IBootloader
    {

        /// <summary>
        /// update the content of .iic file
        /// </summary>
        /// <param name="filePath">The file to update</param>
        /// <param name="devicePath">The device path</param>
        /// <returns>
        /// 0 - means successful
        /// 1 - means failed in the connecting step
        /// 2 - means failed in the entering bootloader step
        /// </returns>
        int UpdateFirmware(string filePath, string devicePath);

        /// <summary>
        /// This Event rises when the updating-step is changed
        /// </summary>
        event UpdatingStatusHandler OnStatusChange;

        /// <summary>
        /// This Event rises when the packets are send to the device
        /// </summary>
        event UpdatingPacketsHandler OnSendPacket;
    }
}
