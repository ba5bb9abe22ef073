/*
 * Full store description returned to clients: language, currency, theme, root categories, home
 * page widgets, pages, checkout mode, social links, tax flag, filters, settings, favorites flag
 * and legal texts.
 */
using System.Collections.Generic;
using QuavoRo.Api.StoreSetting;

namespace QuavoRo.DTO
{
	public class StoreDTO
	{
		public string ID { get; set; }

		public string Name { get; set; }

		public LanguageDTO Language { get; set; }

		public CurrencyDTO Currency { get; set; }

		public StoreThemeDTO Theme { get; set; }

		public List<CategoryDTO> RootCategories { get; set; }

		public List<WidgetDTO> HomePageWidgets { get; set; }

		public List<PageDTO> Pages { get; set; }

		public bool IsExternalCheckout { get; set; }

		public int LocationCount { get; set; }

        public string AndroidPushToken { get; set; }

        public string FacebookUrl { get; set; }

		public string TwitterUrl { get; set; }

		public string InstagramUrl { get; set; }

		public string YoutubeUrl { get; set; }

		public string WhatsAppNumber { get; set; }

		public bool TaxIncluded { get; set; }

		/// <summary>
		/// Each FilterDTO names its ProductFilterType and carries its value as text.
		/// </summary>
		public List<FilterDTO> Filters { get; set; }

		/// <summary>
		/// StoreSettingDTO comes from QuavoRo.Api.StoreSetting through the using directive above,
		/// not from QuavoRo.DTO.
		/// </summary>
		public StoreSettingDTO Settings { get; set; }

		public bool HasFavoritesFeature { get; set; }

		public string TermsAndConditions { get; set; }

		public string PrivacyPolicy { get; set; }


	}
}
