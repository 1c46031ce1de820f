/*
 * Centres the next window activated on the calling thread over a given WPF window, using a
 * one-shot CBT hook local to that thread. PrepToPositionMessageBoxOnBoard records the owner's
 * handle and installs the hook. OnCbt moves the first window it sees activated to the owner's
 * centre, then removes the hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace LicenseRegistration.Framework
{
    /// <summary>
    /// On a wide board the next message box of this thread is moved to the middle of the given
    /// window instead of the middle of the whole board.
    /// </summary>
    public static class MessageBoxHelper
    {
        /// <summary>
        /// Win32 values: the CBT hook id and the activate code passed to its procedure.
        /// </summary>
        private const int WH_CBT = 5;
        private const int HCBT_ACTIVATE = 5;
        /// <summary>
        /// Keep the box's size and stacking order, and don't activate it while moving.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001, SWP_NOZORDER = 0x0004, SWP_NOACTIVATE = 0x0010;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int Left, Top, Right, Bottom; }

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, uint flags);
        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        private static IntPtr hook = IntPtr.Zero;
        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays referenced and is not
        /// garbage-collected while the hook is installed.
        /// </summary>
        private static HookProc hookProc;
        private static IntPtr ownerHandle;

        public static void PrepToPositionMessageBoxOnBoard(Window owner)
        {
            // A null owner, or a hook still waiting for its box, makes the call do nothing, so a
            // second call before a box appears keeps the first owner.
            if (owner == null || hook != IntPtr.Zero)
                return;
            // Before the owner has a native window, WindowInteropHelper gives IntPtr.Zero.
            ownerHandle = new WindowInteropHelper(owner).Handle;
            hookProc = OnCbt;
            // A null module with the current thread id makes the hook local to this thread.
            hook = SetWindowsHookEx(WH_CBT, hookProc, IntPtr.Zero, GetCurrentThreadId());
        }

        private static IntPtr OnCbt(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // For an activation, wParam is the handle of the window being activated.
            if (nCode == HCBT_ACTIVATE)
            {
                RECT box, owner;
                // If either rectangle can't be read, the box keeps its place, but the hook is
                // still removed below.
                if (GetWindowRect(wParam, out box) && GetWindowRect(ownerHandle, out owner))
                {
                    // Example: an owner from 100 to 1100 (1000 wide) and a box 400 wide give x =
                    // 100 + (1000 - 400) / 2 = 400; integer division drops any half pixel.
                    int x = owner.Left + ((owner.Right - owner.Left) - (box.Right - box.Left)) / 2;
                    int y = owner.Top + ((owner.Bottom - owner.Top) - (box.Bottom - box.Top)) / 2;
                    SetWindowPos(wParam, IntPtr.Zero, x, y, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
                }
                // One message box only: the hook goes once it has been placed.
                UnhookWindowsHookEx(hook);
                hook = IntPtr.Zero;
                // Zero lets the activation go ahead.
                return IntPtr.Zero;
            }
            // Every other CBT event is passed on unchanged.
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }
    }
}
