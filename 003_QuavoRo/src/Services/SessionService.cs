/*
 * Keeps session settings as strings in the data service's key-value store and converts them to and
 * from their typed form on every access, with no caching. Missing or empty entries fall back to
 * defaults: false, DateTime.MinValue, null, "0" or 0. Setting Store also stamps LastStoreUpdate
 * with the local time, and the store is kept as JSON through the helper. Dates and doubles use the
 * invariant culture so that stored text parses the same way on any device locale.
 */
using System;
using System.Globalization;
using QuavoRo.DTO;
using QuavoRo.Helpers;

namespace QuavoRo.Services
{
	public class SessionService:ISessionService
	{
		
		IDataService _dataService;
		IJsonHelper _jsonHelper;
		private static readonly string IS_UPDATING_KEY = "IS_UPDATING";
		private static readonly string LAST_STORE_UPDATE_KEY = "LAST_STORE_UPDATE_KEY";
		private static readonly string STORE_KEY = "STORE_KEY";
		private static readonly string LAST_CART_ITEM_COUNT_KEY="LAST_CART_ITEM_COUNT_KEY";
		private static readonly string REFRESH_HOME_PAGE_WIDGETS_KEY= "IS_REQUIRED_REFRESH_HOME_PAGE";
		private static readonly string LANGUAGE_ISO_CODE_KEY = "LANGUAGE_ISO_CODE_KEY";
		private static readonly string HORIZONTAL_PRODUCT_WIDTH_KEY = "HORIZONTAL_PRODUCT_WIDTH_KEY";

		public SessionService (IDataService dataService,IJsonHelper jsonHelper)
		{
			this._dataService=dataService;
			_jsonHelper = jsonHelper;
		}

		public bool IsUpdating{
			get
			{
				var str=_dataService.GetString(IS_UPDATING_KEY);
				// bool.Parse accepts the "True"/"False" text that the setter writes with ToString;
				// any other non-empty text throws.
				return !string.IsNullOrEmpty(str)?bool.Parse(str):false;
			}
			set
			{
				_dataService.PutString(IS_UPDATING_KEY,value.ToString());
			}
		}

		public DateTime LastStoreUpdate{
			get
			{
				var str=_dataService.GetString(LAST_STORE_UPDATE_KEY);
				// The format must match the setter's exactly, down to milliseconds; ParseExact
				// throws on any entry written in another format.
				return !string.IsNullOrEmpty (str) ? DateTime.ParseExact(str,"dd/MM/yyyy HH:mm:ss.fff",CultureInfo.InvariantCulture):DateTime.MinValue;
			}
			set
			{
				_dataService.PutString(LAST_STORE_UPDATE_KEY,value.ToString("dd/MM/yyyy HH:mm:ss.fff",CultureInfo.InvariantCulture));
			}
		}
		public StoreDTO Store
		{
			set{

				// Every assignment refreshes the timestamp, so it records when the store was last
				// written, not when its contents changed.
				LastStoreUpdate = DateTime.Now;
				_dataService.PutString (STORE_KEY,_jsonHelper.SerializeObject(value));
			}
			get{

				var str = _dataService.GetString (STORE_KEY);
				return !string.IsNullOrEmpty (str) ? _jsonHelper.DeserializeObject<StoreDTO> (str) : null;
			}
		}

		public string LastCartItemCount	
		{
			set{
				_dataService.PutString (LAST_CART_ITEM_COUNT_KEY,value);
			}
			get
			{
				var str=_dataService.GetString (LAST_CART_ITEM_COUNT_KEY);
				// An unset or empty entry reads as "0", the same default that CartService
				// publishes.
				return !string.IsNullOrEmpty (str)?str:"0";
			}
		}

		public bool RefreshHomePageWidgets	
		{
			set{
				_dataService.PutString (REFRESH_HOME_PAGE_WIDGETS_KEY, value.ToString ());
			}
			get
			{
				var str = _dataService.GetString (REFRESH_HOME_PAGE_WIDGETS_KEY);
				return !string.IsNullOrEmpty (str) ? bool.Parse (str) : false;
			}
		}

		public string LanguageISOCode
		{
			set{
				_dataService.PutString (LANGUAGE_ISO_CODE_KEY, value);
			}
			get
			{
				// Unlike the other getters, this one has no fallback and returns whatever the data
				// service gives for a missing key.
				return _dataService.GetString (LANGUAGE_ISO_CODE_KEY);
			}
		}

		public double HorizontalProductWidth
		{
			set{
				_dataService.PutString (HORIZONTAL_PRODUCT_WIDTH_KEY, value.ToString (CultureInfo.InvariantCulture));
			}
			get
			{
				var str = _dataService.GetString (HORIZONTAL_PRODUCT_WIDTH_KEY);
				return !string.IsNullOrEmpty (str) ? double.Parse (str, CultureInfo.InvariantCulture) : 0;
			}
		}

	}
}
