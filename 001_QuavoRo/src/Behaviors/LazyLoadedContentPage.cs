using System;
using Unity;
using Xamarin.Forms;

namespace QuavoRo.Behaviors
{
    /// <summary>
    /// A tab's page that loads only while its tab is active: MainTabbedPage sets IsActive as the
    /// tabs change, and IsActiveChanged tells the page.
    /// </summary>
    public class LazyLoadedContentPage : ContentPage, IActiveAware
    {
        private bool _isActive;

        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The app's container, for resolving pages and services.
        /// </summary>
        protected IUnityContainer Container
        {
            get { return QuavoRo.Container.DefaultContainer; }
        }
    }
}
