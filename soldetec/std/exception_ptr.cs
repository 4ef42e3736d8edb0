/*
 * Managed view of an 8-byte native std::exception_ptr, with copy-construct and destroy helpers
 * that forward to Module1.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct exception_ptr
    {
        [SpecialName]
        public unsafe static void CopyConstruct(exception_ptr* target, exception_ptr* source)
        {
            // A null target is skipped. Otherwise both 4-byte halves are zeroed, so
            // __ExceptionPtrCopy starts from an empty value.
            if (target != null)
            {
                *(int*)target = 0;
                *(int*)((ulong)target + 4uL) = 0;
                Module1.__ExceptionPtrCopy(target, source);
            }
        }

        [SpecialName]
        public unsafe static void Destroy(exception_ptr* target)
        {
            Module1.__ExceptionPtrDestroy(target);
        }
    }
}
