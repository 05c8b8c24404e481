/*
 * Holds a fixed table of 30 AotProvider entries, one per provider GUID, and exposes it through
 * Providers. Each entry passes the same two values after its GUID, 0x10 and 0xFFFFFFFF.
 */
using System;

namespace Telemetry.Tracing
{
    public static class ProviderWhiteList
    {
        /// <summary>
        /// Built once, when the class is first used. Guid parsing ignores letter case, so the mixed
        /// upper-case and lower-case strings are read the same way. A malformed string here would
        /// throw from the static initializer and make the whole class unusable; to add a provider,
        /// append another entry, since array order is the order callers see.
        /// </summary>
        private static readonly AotProvider[] _providers = new[]
        {
            new AotProvider(new Guid("f9abe5bc-bfdf-4da0-8459-7021088e9d90"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("d062513e-0d1f-4033-8ca0-b2ac667b3db8"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("3390ca1b-978d-4e21-ab7e-8a88e3f870a5"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("410e4ff4-a84c-47c2-ad43-acc4301c0cc6"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("4f2a8c68-c3d0-45d6-91e5-8642286fba22"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("18a4ff27-572c-4485-b22d-feafad146277"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("dbb3b3f7-4b2e-4924-a66c-56bb09ea3f50"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("4a847aaf-731c-4ce7-8818-7648d27bbe50"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("84cc211a-d445-4d6a-ac5c-cddbe1784032"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("0bd46594-2503-4433-82e1-f8c8c7235468"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("1641f638-6e86-4131-9970-0050b6620aae"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("6e9bdd27-52fc-4277-8b1b-803ae344e268"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("3d359216-46a4-4d2d-9e1b-26618407d4d1"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("27d5258d-65c1-4661-92a6-1b26e4f6ce0f"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("ebfe6b2f-926a-4f04-866f-8c76c1d1e9a1"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("88c68fd3-8947-41a4-a4a5-d97102c63318"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("f19df9f7-7fe5-4a02-8b0e-d50634c8da04"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("B9B1641F-39C2-4FFD-BEF7-1257F007119D"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("fb10e57d-5371-40d4-b328-f521e68f3468"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("E270DF86-DB06-4172-842B-E0CF6AB1C0EE"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("55830724-863A-46D9-AD11-4631528E991B"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("307d212f-8f65-4cc4-a297-3fbe916afa86"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("40668637-C147-4123-8BEE-9C005881D302"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("33195324-83df-43b4-8a67-defdf24e3e0f"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("c43f5e98-b888-4822-83fe-d9728955c980"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("3C732E8C-B146-49AD-A4F8-56557BA141B2"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("7140cc8d-deb2-4d97-a745-c32730264dc6"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("88b8b235-37d8-4c86-aee1-ed5dd9e6271c"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("9579D8F8-BEB4-46AA-AC55-4B36E3B0BD71"), 0x10, 0xFFFFFFFF),
            new AotProvider(new Guid("5C6E9FB1-8DC5-439A-A8E8-5EB85FA6A7C8"), 0x10, 0xFFFFFFFF)
        };

        /// <summary>
        /// Returns the shared array itself rather than a copy, so every caller sees the same
        /// instances and a change to any element is visible to all.
        /// </summary>
        public static AotProvider[] Providers
        {
            get
            {
                return _providers;
            }
        }
    }
}
