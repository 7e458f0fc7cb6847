// Stand-in for the Windows HID layer (stubs/win32): the managed half of libsimhid.so. The native
// library calls these two methods through Mono's embedding API, from the thread of the program's
// own call: Open gives CreateFile a handle that Mono's FileStream accepts, Post delivers
// WM_DEVICECHANGE to a Windows Forms window as Windows would.
using System;
using System.IO;
using System.Reflection;

namespace SimHid
{
    public static class Host
    {
        /// <summary>
        /// Opens a device FIFO through Mono's own file layer and hands its handle over to the caller
        /// of CreateFile, who owns and closes it from then on.
        /// </summary>
        public static long Open(string fifo, int write)
        {
            FileStream stream = new FileStream(fifo, FileMode.Open, write != 0 ? FileAccess.ReadWrite : FileAccess.Read, FileShare.ReadWrite, 1, true);
            long handle = stream.SafeFileHandle.DangerousGetHandle().ToInt64();
            GC.SuppressFinalize(stream);
            stream.SafeFileHandle.SetHandleAsInvalid();
            return handle;
        }

        /// <summary>
        /// Posts a message to a Windows Forms window (Mono's internal XplatUI.PostMessage). Windows
        /// that are not Windows Forms windows, or a process without a display, get nothing.
        /// </summary>
        public static void Post(long hwnd, int msg, long wParam, long lParam)
        {
            try
            {
                Type xplatUI = Type.GetType("System.Windows.Forms.XplatUI, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                Type msgType = xplatUI.Assembly.GetType("System.Windows.Forms.Msg");
                MethodInfo post = xplatUI.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null,
                                                    new Type[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
                post.Invoke(null, new object[] { new IntPtr(hwnd), Enum.ToObject(msgType, msg), new IntPtr(wParam), new IntPtr(lParam) });
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("simhid: WM_DEVICECHANGE not delivered: " + ex.GetBaseException().Message);
            }
        }
    }
}
