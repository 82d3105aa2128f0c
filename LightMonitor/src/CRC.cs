namespace LightMonitor
{
    /// <summary>
    /// CRC-16/MODBUS (init 0xFFFF, reflected polynomial 0xA001), the check the BMS makes on written data.
    /// </summary>
    public static class CRC
    {
        public static ushort Crc16(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}
