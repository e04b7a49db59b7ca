/*
 * Thin byte-level memory helpers: a copy built on Buffer.MemoryCopy and a comparison that calls
 * the C runtime memcmp in msvcrt.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace D3DView
{
    static class Common
    {
        /// <summary>
        /// countバイトをsrcからdstへコピーする。
        /// </summary>
        public static unsafe void MemCpy(void* dst, void* src, int count)
        {
            // count is also passed as the destination size, so nothing larger than count is ever
            // checked.
            Buffer.MemoryCopy(src, dst, count, count);
        }

        /// <summary>
        /// Cランタイムのmemcmp。等しい場合、0。countはsize_t。
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int memcmp(void* b1, void* b2, UIntPtr count);

        /// <summary>
        /// count is cast to UIntPtr and must not be negative.
        /// </summary>
        public static unsafe int memcmp(void* b1, void* b2, int count)
        {
            return memcmp(b1, b2, (UIntPtr)count);
        }
    }
}
