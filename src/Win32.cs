/*
 * The window message numbers and virtual-key codes that MainMessageFilter switches on; Mono's
 * Windows Forms delivers the same numbers.
 */
namespace NextStep
{
    public class Win32
    {
        /// <summary>
        /// Each key-up message is its key-down message plus 1. The SYS pair (0x104, 0x105) carries
        /// keys pressed while Alt is held.
        /// </summary>
        public const int WM_KEYDOWN = 0x100;
        public const int WM_KEYUP = 0x101;
        public const int WM_SYSKEYDOWN = 0x104;
        public const int WM_SYSKEYUP = 0x105;
        public const int WM_LBUTTONDOWN = 0x201;
        public const int WM_LBUTTONUP = 0x202;
        public const int WM_RBUTTONDOWN = 0x204;
        public const int WM_RBUTTONUP = 0x205;

        public enum VKeys
        {
            /// <summary>
            /// VK_MENU is the Alt key. The numeric pad codes run in order, so a key's digit is its
            /// code minus 0x60; for example, VK_NUMPAD7 = 0x67 gives 7.
            /// </summary>
            VK_SHIFT = 0x10,
            VK_CONTROL = 0x11,
            VK_MENU = 0x12,
            VK_NUMPAD0 = 0x60,
            VK_NUMPAD1 = 0x61,
            VK_NUMPAD2 = 0x62,
            VK_NUMPAD3 = 0x63,
            VK_NUMPAD4 = 0x64,
            VK_NUMPAD5 = 0x65,
            VK_NUMPAD6 = 0x66,
            VK_NUMPAD7 = 0x67,
            VK_NUMPAD8 = 0x68,
            VK_NUMPAD9 = 0x69
        }
    }
}
