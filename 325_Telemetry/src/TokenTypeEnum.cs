/*
 * Flag values; Upload is 3, the union of Identity (1) and UploadGrant (2).
 */
using System;

namespace Telemetry
{
    [Flags]
    public enum TokenTypeEnum
    {
        None = 0,
        Identity = 1,
        UploadGrant = 2,
        Upload = 3
    }
}
