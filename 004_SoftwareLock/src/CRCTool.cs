using System;

namespace SoftwareLock
{
    /// <summary>
    /// Table-driven CRC of a byte buffer; Locker uses the CRC-32 of the device ID for the lock code.
    /// </summary>
    public class CRCTool
    {
        public enum CRCCode
        {
            CRC32
        }

        private ulong[] crctab;

        public void Init(CRCCode code)
        {
            crctab = new ulong[256];
            for (ulong i = 0; i < 256; i++)
            {
                ulong crc = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320UL : crc >> 1;
                }
                crctab[i] = crc;
            }
        }

        public UInt64 crctablefast(byte[] p)
        {
            ulong crc = 0xFFFFFFFFUL;
            foreach (byte b in p)
            {
                crc = (crc >> 8) ^ crctab[(crc ^ b) & 0xFF];
            }
            return crc ^ 0xFFFFFFFFUL;
        }
    }
}
