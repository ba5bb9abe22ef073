/*
 * A list cell that shows a filter's upper-cased name and a one-line summary of its current value.
 * The value is a JSON string: price filters hold a min/max range, and every other type holds a
 * list of options with selection flags. The session service is resolved from the container on
 * first use and is read only for the theme colour.
 */
using QuavoRo.DTO;
using QuavoRo.Services;
using QuavoRo.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoRo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterListViewCell : ViewCell
    {
        private ISessionService _sessionService;
        /// <summary>
        /// Resolved on the first get and cached, so a cell whose filters are all empty never
        /// touches the container.
        /// </summary>
        public ISessionService SessionService {
            get {
                if (_sessionService == null)
                {
                    _sessionService = Container.Resolve<ISessionService>();
                }
                return _sessionService;
            }
        }
        public FilterListViewCell()
        {
            InitializeComponent();
            
        }

        protected override void OnBindingContextChanged()
        {
        

            // The base call comes first so that bindings reflect the new context before the labels
            // are rewritten.
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // This direct cast throws if the cell is bound to anything other than a FilterDTO.
                var filter = (FilterDTO)BindingContext;

                FilterNameLabel.Text = filter.Name.ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture);

                if (string.IsNullOrWhiteSpace(filter.Value))
                {
                    SelectedFilterValuesLabel.TextColor = Color.FromHex("#CCCCCC");
                    
                    SelectedFilterValuesLabel.Text = Lang.Get(LangKey.CLICK_TO_CHOSEE);
                }
                else
                {
                    SelectedFilterValuesLabel.TextColor = Color.FromHex(this.SessionService.Store.Theme.PrimaryColor);
                }

                // Only selected option names are joined; for example, Red selected and Blue
                // unselected shows "Red", and none selected shows an empty label.
                if (filter.ProductFilterType != ProductFilterType.Price && !string.IsNullOrEmpty(filter.Value))
                {
                    var objCol = JsonConvert.DeserializeObject<List<FilterValueDTO>>(filter.Value);

                    objCol = objCol.Where(x => x.Selected).ToList();

                    var values = objCol.Select(x => x.Name).ToList();

                    SelectedFilterValuesLabel.Text = String.Join(", ", values);



                }
                else if (!string.IsNullOrEmpty(filter.Value))
                {
                   var objCol = JsonConvert.DeserializeObject<FilterPriceValueDTO>(filter.Value);

                    // A range with min "10" and max "50" renders as "10 < Price < 50", and one
                    // with only a max renders as "Price < 50".
                    if (!string.IsNullOrEmpty(objCol.MinValue) || !string.IsNullOrEmpty(objCol.MaxValue))
                    {
                        var text = Lang.Get(LangKey.PRICE);

                        if (!string.IsNullOrEmpty(objCol.MinValue))
                        {
                            text = objCol.MinValue + " < "+ text;
                        }
                        if (!string.IsNullOrEmpty(objCol.MaxValue))
                        {
                            text =text +" < " + objCol.MaxValue;
                        }

                        SelectedFilterValuesLabel.Text = text;
                    }
                    else
                    {
                        // A stored range with neither bound blanks the label.
                        SelectedFilterValuesLabel.Text = "";
                    }
                }
            }

        }
    }
}
