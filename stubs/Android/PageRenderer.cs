// Stands in for the page-renderer part of Xamarin.Forms' Android platform: ExportRendererAttribute,
// PageRenderer and ElementChangedEventArgs. When a page first comes on screen, the host creates the
// renderer exported for the page's type and hands it the page (see Launcher and Screen).
using System;

namespace Xamarin.Forms
{
    /// <summary>
    /// Names the renderer the platform uses for a type of element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        /// <summary>Exports renderer as the renderer of the element type.</summary>
        public ExportRendererAttribute(Type element, Type renderer)
        {
            ElementType = element;
            RendererType = renderer;
        }

        /// <summary>Gets the element type rendered.</summary>
        public Type ElementType { get; }

        /// <summary>Gets the renderer's type.</summary>
        public Type RendererType { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The element a renderer had and the one it has now.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        /// <summary>Creates the arguments.</summary>
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        /// <summary>Gets the element before the change, or null.</summary>
        public TElement OldElement { get; }

        /// <summary>Gets the element after the change, or null.</summary>
        public TElement NewElement { get; }
    }

    /// <summary>
    /// Renders a page; an app's renderer overrides OnElementChanged.
    /// </summary>
    public class PageRenderer
    {
        /// <summary>Gets the page rendered.</summary>
        public Page Element { get; private set; }

        /// <summary>Called when the renderer gets (or loses) its page.</summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
        }

        internal void SetElement(Page page)
        {
            var old = Element;
            Element = page;
            OnElementChanged(new ElementChangedEventArgs<Page>(old, page));
        }
    }
}
