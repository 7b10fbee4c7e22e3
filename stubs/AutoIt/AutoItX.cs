// Stand-in for AutoIt.AutoItX (AutoItX .NET wrapper over the native AutoItX3 library): the calls
// that type a path into a native "Open" file dialog. No desktop automation is done: ClipPut puts the
// text on the clipboard, the other calls do nothing and report success.
namespace AutoIt
{
    public static class AutoItX
    {
        public static int WinWaitActive(string title, string text = "", int timeout = 0)
        {
            return 1;
        }

        public static void ClipPut(string value)
        {
            System.Windows.Clipboard.SetText(value);
        }

        public static int Send(string sendText, int mode = 0)
        {
            return 1;
        }
    }
}
