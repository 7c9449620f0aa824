/*
 * Reports the native engine's version by splitting one packed integer from TVSVersion(0).
 */
namespace TValue6Engine2
{
    using System;

    public class TValue6Engine2
    {
        public TValue6Engine2()
        {
        }

        public string Version_Old
        {
            get
            {
                int versionCombined = MarshalManager.TVSVersion(0);
                // For 0x01230005 the old format gives "0123.5": the high 16 bits as four hex
                // digits and the low 16 bits in decimal.
                int versionPart1 = (versionCombined >> 16);
                int versionPart2 = (versionCombined & 0xffff);
                return string.Format("{0:x4}.{1}", versionPart1, versionPart2);
            }
        }

        public void Version(out int major, out int minor, out int revision, out int build)
        {
            int versionCombined = MarshalManager.TVSVersion(0);
            // Packed as 8 bits major, 4 minor, 4 revision and 16 build; 0x01230005 gives 1, 2, 3,
            // 5.
            major = (int)(versionCombined & 0xff000000) >> 24;
            minor = (versionCombined & 0x00f00000) >> 20;
            revision = (versionCombined & 0x000f0000) >> 16;
            build = (versionCombined & 0x0000ffff);
        }
    }
}
