using System;

namespace Vintasoft.Imaging
{
    /// <summary>
    /// Provides data for a thumbnail added event.
    /// </summary>
    public sealed class ThumbnailAddedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Progress value as passed in; the range is not checked.
        /// </summary>
        private int mProgress;

        /// <summary>
        /// Gets a progress of operation.
        /// </summary>
        public int Progress
        {
            get { return mProgress; }
        }

        #endregion

        public ThumbnailAddedEventArgs(int progress)
        {
            this.mProgress = progress;
        }
    }
}
