/*
 * Builds a horizontally scrolling strip of image cells from a slider DTO. The constructor loads
 * the XAML, stores the DTO, and then calls InitializeViewControls. That method sizes every image
 * from the screen width in density-independent units and the number of visible elements, then adds
 * one cell per image to the stack layout.
 */
using QuavoRo.DTO;
using System;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo.UI.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericSliderWidgetContent : ContentView
    {
        SliderWidgetDTO _sliderWidget;

        public GenericSliderWidgetContent(SliderWidgetDTO sliderWidget)
        {
            InitializeComponent();
            _sliderWidget = sliderWidget;
            InitializeViewControls();
        }

        public void InitializeViewControls()
        {
            double visibleElements = (double)_sliderWidget.VisibleElement;
            double imagesWidth = _sliderWidget.ImagesWidth;
            double imagesHeight = _sliderWidget.ImagesHeight;

            int cornerRadius = _sliderWidget.CornerRadius;

            // A whole-number visible count reserves the DTO padding twice, while a fractional
            // count reserves it once.
            double padding = (visibleElements % 1) == 0 ? _sliderWidget.Padding * 2 : _sliderWidget.Padding;

            double displayWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - padding;
            int margin = 10;

            double displayWidthCalculated = 0;
            // Each case divides by twice the visible count and the result is doubled later. For
            // example, a 400-unit screen with Padding 10 and two visible gives 400-20-10=370, then
            // 370/4=92.5, so images are 185 wide. Any unlisted count leaves the width at 0.
            switch (visibleElements)
            {
                case 1: displayWidthCalculated = displayWidth / 2; break;

                case 1.5: displayWidth = displayWidth - margin; displayWidthCalculated = displayWidth / 3; break;

                case 2: displayWidth = displayWidth - margin; displayWidthCalculated = displayWidth / 4; break;

                case 2.5: displayWidth = displayWidth - (margin * 2); displayWidthCalculated = displayWidth / 5; break;

                case 3: displayWidth = displayWidth - (margin * 2); displayWidthCalculated = displayWidth / 6; break;
            }

            double imageWidth = displayWidthCalculated * 2;
            // The height keeps the DTO aspect ratio, so a 185-wide image from a 300x200 size
            // becomes about 123.3 high.
            double imageHeigh = (imageWidth / imagesWidth) * imagesHeight;

            // Cells are added only while the layout is empty, so calling this again adds no
            // duplicates.
            if (ScrollViewStackLayout.Children.Count < 1)
            {
                ScrollViewStackLayout.Children.Clear();
                for (int f = 0; f < _sliderWidget.Images.Count; f++)
                {
                    bool isFirstElement = f == 0 ? true : false;
                    // When there is only one image, its cell is both first and last.
                    bool isLastElement = f == (_sliderWidget.Images.Count - 1) ? true : false;
                    var sliderViewCell = new GenericSliderViewCell(_sliderWidget.Images[f], imageWidth, imageHeigh, cornerRadius, _sliderWidget.Padding, isFirstElement, isLastElement);
                    ScrollViewStackLayout.Children.Add(sliderViewCell);
                }
            }
        }
    }
}
