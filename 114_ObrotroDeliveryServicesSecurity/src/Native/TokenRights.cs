/*
 * Token access right values: single bits run from AssignPrimary at 0x1 to AdjustSessionId at
 * 0x100, and the combined masks below are built with bitwise OR.
 */
namespace Obrotro.DeliveryServices.Security.Native
{
    public enum TokenRights
    {
        AssignPrimary = 0x1,
        Duplicate = 0x2,
        Impersonate = 0x4,
        Query = 0x8,
        QuerySource = 0x10,
        AdjustPrivileges = 0x20,
        AdjustGroups = 0x40,
        AdjustDefault = 0x80,
        AdjustSessionId = 0x100,

        /// <summary>
        /// Query bit plus 0x00020000, giving 0x00020008.
        /// </summary>
        Read = 0x00020000 | 0x00000008,
        Write = 0x00020000 | 0x00000020 | 0x00000040 | 0x00000080,
        Execute = 0x00020000,
        /// <summary>
        /// Every single bit except AdjustSessionId, plus 0x000F0000, giving 0x000F00FF;
        /// AllPlusSessionId adds 0x100 to give 0x000F01FF.
        /// </summary>
        All = 0x000F0000 | 0x00000001 | 0x00000002 | 0x00000004 | 0x00000008 | 0x00000010 | 0x00000020 | 0x00000040 | 0x00000080,
        AllPlusSessionId = 0x000F0000 | 0x00000001 | 0x00000002 | 0x00000004 | 0x00000008 | 0x00000010 | 0x00000020 | 0x00000040 | 0x00000080 | 0x00000100,
        MaximumAllowed = 0x02000000,
        AccessSystemSecurity = 0x01000000,
    }
}
