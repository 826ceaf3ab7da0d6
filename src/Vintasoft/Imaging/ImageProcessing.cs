using System;

namespace Vintasoft.Imaging.ImageProcessing
{
    /// <summary>
    /// Image processing operations, reported with their progress.
    /// </summary>
    public enum Action
    {
        None = 0,
        Decoding = 1,
        Encoding = 2,
    }

    /// <summary>
    /// Represents an error that stops an image processing operation.
    /// </summary>
    [Serializable]
    public sealed class ImageProcessingException : Exception
    {
        /// <summary>
        /// Reasons of the error.
        /// </summary>
        internal enum ErrorReason
        {
            SorceFileInvalid = 1,
        }

        Action action;

        internal ImageProcessingException(Action action, string message)
            : base(message)
        {
            this.action = action;
        }

        /// <summary>
        /// Throws the error of the given operation.
        /// </summary>
        internal static void ThrowError(Action action, ErrorReason reason)
        {
            throw new ImageProcessingException(action, reason.ToString());
        }
    }
}
