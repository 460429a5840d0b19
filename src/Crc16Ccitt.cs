/// <summary>
/// CRC-16-CCITT (polynomial 0x1021, most significant bit first, no final xor), starting from
/// one of the InitialCrcValue register values.
/// </summary>
public class Crc16Ccitt
{
    const ushort poly = 0x1021;
    ushort[] table = new ushort[256];
    ushort initialValue = 0;

    public Crc16Ccitt(InitialCrcValue initialValue)
    {
        this.initialValue = (ushort)initialValue;
        // Each table entry is the register after shifting one byte value through it.
        for (int i = 0; i < table.Length; i++)
        {
            ushort value = (ushort)(i << 8);
            for (int j = 0; j < 8; j++)
            {
                if ((value & 0x8000) != 0)
                    value = (ushort)((value << 1) ^ poly);
                else
                    value <<= 1;
            }
            table[i] = value;
        }
    }

    public ushort ComputeChecksum(byte[] bytes)
    {
        ushort crc = this.initialValue;
        for (int i = 0; i < bytes.Length; i++)
        {
            crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ bytes[i]) & 0xff]);
        }
        return crc;
    }
}
