// Stands in for Android launching the app: compiled into QuaraTo.Droid as its Main. It
// plugs the app's FastCellCache into the screen's list renderer, starts MainActivity, and reads
// the screen's commands from standard input until quit.
using System;
using System.Runtime.CompilerServices;
using AndroidHost;

namespace QuaraTo.Droid
{
    /// <summary>
    /// The program's start.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs when the app's assembly loads: lists get their cells from FastCellCache, as the
        /// Droid project's cell renderer does.
        /// </summary>
        [ModuleInitializer]
        internal static void UseFastCells()
        {
            Screen.CellSource = FastCellCache.Instance.GetCell;
        }

        /// <summary>
        /// Starts MainActivity and runs the app until quit.
        /// </summary>
        public static void Main()
        {
            Launcher.Start<MainActivity>();
            Screen.Run(Console.In);
            Launcher.Stop();
        }
    }
}
