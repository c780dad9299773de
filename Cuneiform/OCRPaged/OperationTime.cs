using System.Diagnostics;

namespace Cuneiform.OCRPaged
{
    /// <summary>
    /// Times one operation of the helper: Start begins it, Reset starts the count again at a step,
    /// Stop ends it.
    /// </summary>
    public class OperationTime
    {
        private Stopwatch watch = new Stopwatch();

        public void Start()
        {
            watch.Restart();
        }

        public void Reset()
        {
            watch.Restart();
        }

        public void Stop()
        {
            watch.Stop();
        }
    }
}
