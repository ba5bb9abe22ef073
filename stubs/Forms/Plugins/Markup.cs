// Stand-in for Xamarin.Forms.Markup (C# Markup, left out of Xamarin.Forms 5 and not served): the
// one helper the app uses, which runs an action on an element and returns the element.
using System;

namespace Xamarin.Forms.Markup
{
    public static class ElementExtensions
    {
        public static TElement Invoke<TElement>(this TElement element, Action<TElement> action) where TElement : Element
        {
            action(element);
            return element;
        }
    }
}
