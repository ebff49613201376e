// Stand-in for the ChronusENG platform's utilities: argument checks and the shell's process start.
using System;
using System.Diagnostics;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument
{
    /// <summary>
    /// Checks arguments.
    /// </summary>
    public static class ArgumentChecker
    {
        /// <exception cref="ArgumentNullException">The value is null.</exception>
        public static void CheckNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <exception cref="ArgumentNullException">The value is null.</exception>
        /// <exception cref="ArgumentException">The value is empty.</exception>
        public static void CheckNullOrEmpty(string value, string name)
        {
            CheckNull(value, name);
            if (value.Length == 0)
            {
                throw new ArgumentException("The value is empty.", name);
            }
        }

        /// <exception cref="ArgumentOutOfRangeException">The condition is false.</exception>
        public static void CheckValue(bool condition, string name)
        {
            if (!condition)
            {
                throw new ArgumentOutOfRangeException(name);
            }
        }
    }
}

namespace Welbetor.IA.daltaRix.ChronusENG.Services.Util.Diagnostics
{
    /// <summary>
    /// Starts a process.
    /// </summary>
    public interface IProcessStartWrapper
    {
        void Start(string path);
    }

    /// <summary>
    /// Starts a path through the platform's shell opener.
    /// </summary>
    public class ProcessStartWrapper : IProcessStartWrapper
    {
        /// <summary>
        /// Opens the path, which may stand in double quotes as the Windows shell takes it.
        /// </summary>
        public void Start(string path)
        {
            using (Process.Start(new ProcessStartInfo(path.Trim('"')) { UseShellExecute = true }))
            {
            }
        }
    }
}
