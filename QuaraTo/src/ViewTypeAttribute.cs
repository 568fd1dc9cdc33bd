using System;

namespace QuaraTo
{
    /// <summary>
    /// Names the page that shows a view model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewTypeAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewTypeAttribute"/> class.
        /// </summary>
        public ViewTypeAttribute(Type viewType)
        {
            this.ViewType = viewType;
        }

        /// <summary>
        /// Gets the page type.
        /// </summary>
        public Type ViewType { get; private set; }
    }
}
