using System;

namespace Calrefen.Scan
{
    /// <summary>
    /// Event delegate for <see cref="OnProgressHandler"/>.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Current step indicator.
        /// </summary>
        public readonly int CurrentStep;
        /// <summary>
        /// Maximum of steps.
        /// </summary>
        public readonly int MaximumStep;
        /// <summary>
        /// Current progress result.
        /// </summary>
        public readonly Result Result;
        /// <summary>
        /// Values are stored as received, and nothing keeps CurrentStep within MaximumStep. Divide
        /// by MaximumStep only after checking that it is non-zero.
        /// </summary>
        internal ProgressEventArgs(int currentStep, int maximumStep, Result result)
        {
            CurrentStep = currentStep;
            MaximumStep = maximumStep;
            Result = result;
        }
    }
}
