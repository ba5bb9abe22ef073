using System;
using Xamarin.Forms;

namespace QuavoRo.UI.Extensions
{
    /// <summary>
    /// Lets the shopper pinch its content between one and four times its size, anchored where the
    /// pinch started.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        private double _startScale = 1;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                _startScale = Content.Scale;
                Content.AnchorX = e.ScaleOrigin.X;
                Content.AnchorY = e.ScaleOrigin.Y;
            }
            else if (e.Status == GestureStatus.Running)
            {
                Content.Scale = (_startScale * e.Scale).Clamp(1, 4);
            }
        }
    }
}
