/*
 * Tracks mouse button and key state, and activates the matching NSWindow when a window's title bar
 * is clicked, by inspecting each message the Windows Forms loop dispatches. NSApplication installs
 * one instance with Application.AddMessageFilter and exposes it as currentKeyState, so other code
 * reads the public fields as an input snapshot. Mouse buttons, Alt, numeric pad keys and the last
 * other key are updated as messages pass. Shift and Ctrl are instead read from GetKeyboardState
 * each time their properties are read.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NextStep
{
    public class MainMessageFilter : IMessageFilter
    {
        /// <summary>
        /// These index the 256-byte array from GetKeyboardState; left and right keys are checked
        /// separately, so either side counts.
        /// </summary>
        private const int VK_LSHIFT = 0xA0; // Left shift key
    /// <summary>Right shift key</summary>
        private const int VK_RSHIFT = 0xA1; // Right shift key
    /// <summary>Left control key</summary>
        private const int VK_LCONTROL = 0xA2; // Left ctrl key
   /// <summary>Right control key</summary>
        private const int VK_RCONTROL = 0xA3; // Right ctrl key

        /// <summary>Non client area left mouse button down message.</summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        /// <summary>Hit test value for the caption of a window.</summary>
        private const int HTCAPTION = 2;

        /// <summary>
        /// Alt arrives as WM_SYSKEYDOWN/WM_SYSKEYUP, which is why those messages share the key
        /// cases below.
        /// </summary>
        public bool altIsDown;
        /// <summary>
        /// Only CheckWinAPIForKeyState refreshes these, so read them through shiftIsDown and
        /// ctrlIsDown.
        /// </summary>
        private bool _shiftIsDown;
        private bool _ctrlIsDown;

        /// <summary>
        /// One flag covers all ten pad keys: pressing 1 and 2, then releasing 2, sets it false
        /// while 1 is still held.
        /// </summary>
        public bool NumericPadKeyIsDown;

        public bool leftMouseIsDown;
        public bool rightMouseIsDown;

        /// <summary>
        /// Holds the code of the latest key down that is not Ctrl, Shift, Alt or a pad key. Any
        /// such key up resets it to 0, so pressing A, then B, then releasing A leaves 0 while B is
        /// held.
        /// </summary>
        public int currentKeyCodeDown;

        /// <summary>
        /// win api method for checking the state of the keyboard keys.
        /// </summary>
        /// <param name="lpKeyState"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] lpKeyState);

        /// <summary>
        /// GetKeyboardState reports the state as of the messages this thread has already read, not
        /// the live hardware state.
        /// </summary>
        public bool shiftIsDown
        {
            get {
                CheckWinAPIForKeyState();
                return _shiftIsDown;
            }
        }

        public bool ctrlIsDown
        {
            get
            {
                CheckWinAPIForKeyState();
                return _ctrlIsDown;
            }
        }

        /// <summary>
        /// Checks for key state using win api calls.
        /// </summary>
        private void CheckWinAPIForKeyState()
        {
            // The result flag is ignored, so if the call fails the zeroed array reads as no key
            // down.
            byte[] keyState = new byte[256];
            GetKeyboardState(keyState);
            byte lShift = keyState[VK_LSHIFT];
            byte lCtrl = keyState[VK_LCONTROL];

            byte rShift = keyState[VK_RSHIFT];
            byte rCtrl = keyState[VK_RCONTROL];

            // The high bit (128) of a key's byte means down: 0x81 counts as down, while 0x01
            // (toggle bit only) does not.
            _shiftIsDown = (lShift & 128) != 0 || (rShift & 128) != 0;
            _ctrlIsDown = (lCtrl & 128) != 0 || (rCtrl & 128) != 0;
        }

        /// <summary>
        /// Always returns false, so every message still reaches its target control after the state
        /// is updated.
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            // For key messages wParam is the virtual key code. Mouse and non-client messages carry
            // other data there, and keyCode goes unused for them.
            int keyCode = m.WParam.ToInt32();
            
            {
                switch (m.Msg)
                {
                    case WM_NCLBUTTONDOWN:
                        // For WM_NCLBUTTONDOWN, wParam is the hit-test code, so only title-bar
                        // presses pass. The NSWindow whose form owns the clicked handle is then
                        // activated.
                        if (m.WParam == (IntPtr)HTCAPTION)
                        {
                            foreach (NSWindow win in NSApplication.NSApp.windows())
                            {
                                if (win.winForm.Handle == m.HWnd)
                                    win.SetWindowIsActive();
                            }
                        }
                        break;
                    case Win32.WM_LBUTTONDOWN:
                        leftMouseIsDown = true;
                        break;
                    case Win32.WM_LBUTTONUP:
                        leftMouseIsDown = false;
                        break;
                    case Win32.WM_RBUTTONDOWN:
                        rightMouseIsDown = true;
                        break;
                    case Win32.WM_RBUTTONUP:
                        rightMouseIsDown = false;
                        break;
                    case Win32.WM_SYSKEYDOWN:
                    case Win32.WM_KEYDOWN:
                        switch (keyCode)
                        {
                            // Ctrl and Shift are matched only so they don't overwrite
                            // currentKeyCodeDown.
                            case (int)Win32.VKeys.VK_CONTROL:
                                {

                                } break;
                            case (int)Win32.VKeys.VK_SHIFT:
                            {

                            } break;
                            case (int)Win32.VKeys.VK_MENU:
                            {
                                altIsDown = true;
                            } break;
                            case (int)Win32.VKeys.VK_NUMPAD0:
                            case (int)Win32.VKeys.VK_NUMPAD1:
                            case (int)Win32.VKeys.VK_NUMPAD2:
                            case (int)Win32.VKeys.VK_NUMPAD3:
                            case (int)Win32.VKeys.VK_NUMPAD4:
                            case (int)Win32.VKeys.VK_NUMPAD5:
                            case (int)Win32.VKeys.VK_NUMPAD6:
                            case (int)Win32.VKeys.VK_NUMPAD7:
                            case (int)Win32.VKeys.VK_NUMPAD8:
                            case (int)Win32.VKeys.VK_NUMPAD9:
                            {
                                NumericPadKeyIsDown = true;
                            }
                                break;
                            default:
                                //
                                // The user pressed any other key than the shift key and the control key.
                                //
                                currentKeyCodeDown = keyCode;
                                break;
                        }
                        break;
                    case Win32.WM_SYSKEYUP:
                    case Win32.WM_KEYUP:
                    switch (keyCode)
                    {
                        case (int) Win32.VKeys.VK_CONTROL:{
                                
                            }
                            break;
                        case (int)Win32.VKeys.VK_SHIFT:{
                                
                            }break;
                        case (int)Win32.VKeys.VK_MENU:{ 
                                altIsDown = false;}
                            break;
                        case (int)Win32.VKeys.VK_NUMPAD0:
                        case (int)Win32.VKeys.VK_NUMPAD1:
                        case (int)Win32.VKeys.VK_NUMPAD2:
                        case (int)Win32.VKeys.VK_NUMPAD3:
                        case (int)Win32.VKeys.VK_NUMPAD4:
                        case (int)Win32.VKeys.VK_NUMPAD5:
                        case (int)Win32.VKeys.VK_NUMPAD6:
                        case (int)Win32.VKeys.VK_NUMPAD7:
                        case (int)Win32.VKeys.VK_NUMPAD8:
                        case (int)Win32.VKeys.VK_NUMPAD9:
                            {
                                NumericPadKeyIsDown = false;
                            }
                            break;
                        default:
                            //
                            // The user released any other key than the shift key and the control key.
                            //
                            currentKeyCodeDown = 0;
                            break;
                    }
                        break;
                    default:

                        break;
                }
                return false;
            }
        }
    }
}
