/*
 * Shows a rating fixed at construction as a row of five star images, each loaded from the same
 * embedded SVG resource and recolored through FFImageLoading's string replacement. The constructor
 * stores the rating and then runs InitializeViewControls once, after the XAML has created the five
 * named star images. InitializeViewControls picks a branch by the whole-number band the rating
 * falls in. For each star it clears the source, sets a map that swaps 000000 for FAC917 (called
 * filled below) or 7F8A92 (unfilled), and then reloads the resource.
 */
using FFImageLoading.Svg.Forms;
using QuavoRo.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatingControl : ContentView
    {
        /// <summary>
        /// Set only by the constructor, so every call to InitializeViewControls draws the same
        /// stars.
        /// </summary>
        private double _rating;

        /// <summary>
        /// The rating is taken as a double. Any fraction above a whole number fills one more star,
        /// so 2.1 and 2.9 both show three filled stars.
        /// </summary>
        public RatingControl(double rating)
        {
            // Must run before InitializeViewControls, because the star image fields it touches are
            // created by the XAML loaded here.
            InitializeComponent();
            _rating = rating;
            // _rating is assigned on the line above so the branches below read the passed value
            // and not the default 0.
            InitializeViewControls();
        }

        /// <summary>
        /// Each branch sets all five stars, so a star never keeps a map from an earlier call.
        /// Filled stars come first and unfilled ones after. Examples: 4 gives four filled stars;
        /// 4.5, 5 and anything above 5 give five.
        /// </summary>
        public void InitializeViewControls()
        {
            // The thresholds are checked from highest to lowest, so each rating lands in the first
            // band whose lower bound it reaches.
            if (_rating >= 4)
            {
                // Clearing the source first, then setting the map and assigning a fresh resource
                // source, makes the star load again with the map just set. Every star in every
                // branch follows this same three-step order.
                FirstStarImage.Source = null;
                // The map swaps the text 000000 in the SVG for FAC917 before rendering. Here it is
                // the filled variant.
                FirstStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                FirstStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                SecondStarImage.Source = null;
                SecondStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                SecondStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                ThirdStarImage.Source = null;
                ThirdStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                ThirdStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                FourthStarImage.Source = null;
                FourthStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                FourthStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                // Inside the 4 band, only an exact 4 leaves the fifth star unfilled; 4.01 fills
                // it. Values above 5 also reach this branch and show five filled stars.
                if (_rating != 4)
                {
                    FiftyStarImage.Source = null;
                    FiftyStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                    FiftyStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
                }
                else
                {
                    FiftyStarImage.Source = null;
                    // The 7F8A92 map gives the unfilled variant of the same SVG.
                    FiftyStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                    FiftyStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
                }
            }
            else if (_rating >= 3)
            {
                // The band from 3 up to just under 4: the first three stars are always filled.
                FirstStarImage.Source = null;
                FirstStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                FirstStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                SecondStarImage.Source = null;
                SecondStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                SecondStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                ThirdStarImage.Source = null;
                ThirdStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                ThirdStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                // An exact 3 shows three filled stars, while any value strictly between 3 and 4,
                // such as 3.2, fills the fourth as well.
                if (_rating != 3)
                {
                    FourthStarImage.Source = null;
                    FourthStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                    FourthStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
                }
                else
                {
                    FourthStarImage.Source = null;
                    FourthStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                    FourthStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
                }             

                // The fifth star is unfilled for every rating in this band.
                FiftyStarImage.Source = null;
                FiftyStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                FiftyStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
            }
            else if (_rating >= 2)
            {
                // The band from 2 up to just under 3: the first two stars are always filled.
                FirstStarImage.Source = null;
                FirstStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                FirstStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                SecondStarImage.Source = null;
                SecondStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                SecondStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                // An exact 2 leaves the third star unfilled. For 2.5 the comparison is true, so
                // the third star is filled and the control shows three stars.
                if (_rating != 2)
                {
                    ThirdStarImage.Source = null;
                    ThirdStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                    ThirdStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
                }
                else
                {
                    ThirdStarImage.Source = null;
                    ThirdStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                    ThirdStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
                }                

                // The fourth and fifth stars are unfilled throughout this band.
                FourthStarImage.Source = null;
                FourthStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                FourthStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                FiftyStarImage.Source = null;
                FiftyStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                FiftyStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
            }
            else if (_rating >= 1)
            {
                // The band from 1 up to just under 2: the first star is always filled.
                FirstStarImage.Source = null;
                FirstStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                FirstStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                // An exact 1 shows a single filled star. A value such as 1.3 fills the second star
                // too.
                if (_rating != 1)
                {
                    SecondStarImage.Source = null;
                    SecondStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                    SecondStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
                }
                else
                {
                    SecondStarImage.Source = null;
                    SecondStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                    SecondStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
                }                

                // Stars three to five are unfilled throughout this band.
                ThirdStarImage.Source = null;
                ThirdStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                ThirdStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                FourthStarImage.Source = null;
                FourthStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                FourthStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                FiftyStarImage.Source = null;
                FiftyStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                FiftyStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

            }
            else
            {
                // Reached for every value below 1, including 0, negatives and NaN, since every
                // comparison against NaN is false. Even here the first star uses the filled map,
                // so a 0 rating looks the same as an exact 1.
                FirstStarImage.Source = null;
                FirstStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "FAC917" } };
                FirstStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                // The remaining four stars use the unfilled map.
                SecondStarImage.Source = null;
                SecondStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                SecondStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                ThirdStarImage.Source = null;
                ThirdStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                ThirdStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                FourthStarImage.Source = null;
                FourthStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                FourthStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));

                FiftyStarImage.Source = null;
                FiftyStarImage.ReplaceStringMap = new Dictionary<string, string>() { { "000000", "7F8A92" } };
                FiftyStarImage.Source = SvgImageSource.FromResource(ImageResourcePath.GetImageResourcePath("star_icon.svg"));
            }
        }
    }
}
