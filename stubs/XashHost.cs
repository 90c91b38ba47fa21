// Stand-in for the native engine component XashEngine.XashHost: keeps what its Set methods are given
// and prints `engine:` lines instead of playing the game (../shared/PLATFORM.md).
using System;
using System.Globalization;
using Windows.UI.Xaml.Controls;

namespace XashEngine
{
    public sealed class XashHost
    {
        string _arguments = "";
        double _renderScale = 1, _lookSensitivity = 1, _moveSensitivity = 1;
        int _bitsPerPixel = 32;

        public void SetArguments(string arguments) => _arguments = arguments;
        public void SetRenderScale(double scale) => _renderScale = scale;
        public void SetLookSensitivity(double sensitivity) => _lookSensitivity = sensitivity;
        public void SetMoveSensitivity(double sensitivity) => _moveSensitivity = sensitivity;
        public void SetPixelFormat(int bitsPerPixel) => _bitsPerPixel = bitsPerPixel;

        public void Start(SwapChainPanel panel) => Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "engine: started \"{0}\" · render scale {1} · look {2} · move {3} · {4} bits per pixel · panel {5}x{6}",
            _arguments, _renderScale, _lookSensitivity, _moveSensitivity, _bitsPerPixel, panel.ActualWidth, panel.ActualHeight));

        public void BackPressed() => Console.WriteLine("engine: back pressed");

        public static void CrashExit()
        {
            Console.WriteLine("engine: crash exit");
            Environment.Exit(1);
        }
    }
}
