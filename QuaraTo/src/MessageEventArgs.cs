using System;

namespace QuaraTo
{
    /// <summary>
    /// A message for the page to show the user.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageEventArgs"/> class.
        /// </summary>
        public MessageEventArgs(string messageToPresent)
        {
            this.MessageToPresent = messageToPresent;
        }

        /// <summary>
        /// Gets the text to show.
        /// </summary>
        public string MessageToPresent { get; }
    }

    /// <summary>
    /// An error for the page to show: its kind, a code and the text.
    /// </summary>
    public class MessageErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageErrorEventArgs"/> class.
        /// </summary>
        public MessageErrorEventArgs(AEMessageError error, int code, string description)
        {
            this.Error = error;
            this.Code = code;
            this.Description = description;
        }

        /// <summary>
        /// Gets the kind of error.
        /// </summary>
        public AEMessageError Error { get; }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int Code { get; }

        /// <summary>
        /// Gets the text to show.
        /// </summary>
        public string Description { get; }
    }

    /// <summary>
    /// A warning for the page to show, such as the need to be logged in.
    /// </summary>
    public class MessageWarningEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageWarningEventArgs"/> class.
        /// </summary>
        public MessageWarningEventArgs(AEMessageWarning warning, int code, string description)
        {
            this.Warning = warning;
            this.Code = code;
            this.Description = description;
        }

        /// <summary>
        /// Gets the kind of warning.
        /// </summary>
        public AEMessageWarning Warning { get; }

        /// <summary>
        /// Gets the warning code.
        /// </summary>
        public int Code { get; }

        /// <summary>
        /// Gets the text to show.
        /// </summary>
        public string Description { get; }
    }
}
