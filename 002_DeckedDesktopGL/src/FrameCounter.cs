using System.Collections.Generic;
using System.Linq;

namespace Decked.DesktopGL
{
    /// <summary>
    /// Averages the frame rate over the last hundred frames it was given.
    /// </summary>
    public class FrameCounter
    {
        private const int MaximumSamples = 100;
        private readonly Queue<float> _samples = new Queue<float>();

        public float AverageFramesPerSecond { get; private set; }

        public void Update(float deltaSeconds)
        {
            _samples.Enqueue(1.0f / deltaSeconds);
            if (_samples.Count > MaximumSamples)
            {
                _samples.Dequeue();
            }

            AverageFramesPerSecond = _samples.Average();
        }
    }
}
