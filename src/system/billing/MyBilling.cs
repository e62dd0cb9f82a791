/*
 * Game-side billing layer built on BillingManager: it hands the product table and product id list
 * to the base Init, then turns each ApplyTask into in-game effects. ExecuteApplyTask sends a task
 * to a talk form, to a BillingForm, to Provisioning or to Cancel. Provisioning adds tickets, adds
 * stock, resets a map or fires an event for the subscription, then always ends with the base call.
 * State is shared through three static references that the private constructor fills, so
 * GetInstance must run before any member reads them.
 */
using kairo.unity.net;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.common.cfg;
using system.billing.ui;
using form;
using main;
using data;
using system.form;
using java.util;

namespace system.billing
{
	public class MyBilling : BillingManager
	{
		public const int SUBSCRIPTION_HIGH_SPEED_MODE = 1;

		public const int ITEM_BASE_ID = 10;
		public const int ITEM_FACILITY_LEVEL_UP = 10;
		public const int ITEM_CUSTOMER_LEVEL_UP = 11;
		public const int ITEM_MAP_RESTART = 12;

		/// <summary>
		/// Cap checked in ExecuteApplyTask: an item ticket task is refused when the saved value at
		/// ints[16] plus its amount would pass this.
		/// </summary>
		public const int TICKET_MAX = 999;

		public const string TICKET_PRODUCT = "coin";
		public const string ITEM_PRODUCT = "item";
		public const string SUBSCRIPTION_PRODUCT = "subscription";

		public const int SHOP_OWNER = 6;

		internal static IApplication app_;
		internal static FormManager fm_;
		internal static AppData apdat_;
		
		MyBilling () {
			app_ = IApplication.GetCurrentApp ();
			fm_ = (FormManager)app_.GetFormManager ();
			apdat_ = AppData.GetInstance ();
			BASE64_PUBLIC_KEY = new SecureString ("YOUR_BASE64_PUBLIC_KEY");
		}
		/// <summary>
		/// Each row lists category, item id, product id, display name chosen by Language.Japanese,
		/// price, type and explanation. The type column is "1" for subscription rows and "0" for
		/// consumables. The table is rebuilt on every call, so names follow the current language.
		/// </summary>
		string[][] GetBillingTable () {
			bool jp = Language.Japanese ();
			return new string[][]{
				// category , item_id , product_id_case , name , price , type , explain.

				// 00:subscription.
				new string[]{ "01", "0100", "subscription_on_case0", jp ? "高速モード" : "High Speed Mode", string.Empty, "1", string.Empty },
				new string[]{ "02", "0110", "test1_on_case0", jp ? "高速モードテスト1" : "High Speed Mode Test1", string.Empty, "1", string.Empty },
				new string[]{ "03", "0110", "test2_on_case0", jp ? "高速モードテスト2" : "High Speed Mode Test2", string.Empty, "1", string.Empty },
				new string[]{ "04", "0110", "test3_on_case0", jp ? "高速モードテスト3" : "High Speed Mode Test3", string.Empty, "1", string.Empty },

				// 01:consumable.
				new string[]{ "10", "1100", "item_0_case0", jp ? "施設Lvｱｯﾌﾟ ｱｲﾃﾑ" : "Facility level up x3", string.Empty, "0", string.Empty },
				new string[]{ "11", "1100", "item_1_case0", jp ? "住民Lvｱｯﾌﾟ ｱｲﾃﾑ" : "Customer level up x3", string.Empty, "0", string.Empty },
				new string[]{ "12", "1100", "item_2_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "13", "1100", "item_3_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "14", "1100", "item_4_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "15", "1100", "item_5_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "16", "1100", "item_6_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "17", "1100", "item_7_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "18", "1100", "item_8_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "19", "1100", "item_9_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "20", "1110", "item_10_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "21", "1110", "item_11_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
				new string[]{ "22", "1110", "item_12_case0", jp ? "マップ再開発" : "Map restart", string.Empty, "0", string.Empty },
			};
		}
		/// <summary>
		/// 課金ロジック MyBilling のインスタンスを返します。
		/// このメソッドでは、実行環境ごとにシングルトンインスタンスを返します。
		/// </summary>
		/// <returns>The instance.</returns>
		new public static MyBilling GetInstance () {
			// Created on the first call; later calls return the same object, cast back from the
			// base-class field.
			if (instance_ == null) {
				instance_ = new MyBilling ();
			}
			return (MyBilling)instance_;
		}
		public void Init () {
			string[] productIds = null;
			// Release builds register only the subscription product; Config.DEBUG adds the three
			// test ids that match the test rows of the table.
			if (Config.DEBUG) {
				productIds = new string[]{ SUBSCRIPTION_PRODUCT, "test1", "test2", "test3" };
			} else {
				productIds = new string[]{ SUBSCRIPTION_PRODUCT };
			}
			Init (GetBillingTable (), TICKET_PRODUCT, productIds);
		}
		/// <summary>
		/// Returns false only when an item ticket grant would pass TICKET_MAX, which leaves the
		/// task unapplied. Every other path returns true, including task types that are neither
		/// provision nor cancel; those do nothing.
		/// </summary>
		public override bool ExecuteApplyTask (ApplyTask task) {
			// Gifts with talk text show the talk form and are provisioned at once, skipping the
			// ticket cap and the notice step below.
			if (task.IsGift () && task.talkText_ != null) {
				fm_.Push (SubForm.MakeTalkForm (task.talkCharaId_, SecureString.ToString (task.talkText_), string.Empty));
				Provisioning (task);
				return true;
			}
			if (task.type_ == ApplyTask.TYPE_PROVISION) {
				if (task.IsItem () && task.provisionType_.Equals (MyBilling.TICKET_PRODUCT) && apdat_.save_.ints [16] + task.provisionValueI_.Get () > MyBilling.TICKET_MAX) {
					return false;
				}
				if (task.notice_) {
					fm_.Push (new form.BillingForm (4, task));
				} else {
					Provisioning (task);
				}
			} else if (task.type_ == ApplyTask.TYPE_CANCEL) {
				Cancel (task);
			}
			return true;
		}
		public override void Provisioning (ApplyTask task) {
			string provisionType = task.provisionType_.ToString ();
			int provisionValue = task.provisionValueI_.Get ();
			if (provisionType.Equals (TICKET_PRODUCT)) {
				apdat_.AddTicket (provisionValue);
			} else if (provisionType.Equals (ITEM_PRODUCT)) {
				ItemData itemData = SearchItem (SecureString.ToString (task.productId_));
				if (itemData != null) {
					// The id comes from the attached BillingItem when there is one; otherwise it
					// is derived from the product id, e.g. "item_2_case0" gives 2 + ITEM_BASE_ID =
					// 12.
					int itemId = 0;
					if (task.item_ != null) {
						itemId = task.item_.id_;
					} else {
						itemId = GetBillingItemId (SecureString.ToString (task.productId_));
					}
					// Ids 12 to 22 reset a map: id 12 gives mapId 12 - 10 - 1 = 1 and id 22 gives
					// 11, and that map's ints[1] becomes -1. Any other id adds num_ to the stock
					// of the category-0 item with the same type_.
					if (itemId >= ITEM_MAP_RESTART && itemId <= 22) {
						int mapId = itemId - ITEM_BASE_ID - 1;
						apdat_.GetSysGame (mapId).ints [1] = -1;
					} else {
						ItemData o = SearchItem (0, itemData.type_);
						if (o != null) {
							o.AddStock (itemData.num_);
						}
					}
				}
			} else if (provisionType.Equals (SUBSCRIPTION_PRODUCT)) {
				// This branch reads task.item_ directly, so it relies on the task carrying a
				// BillingItem.
				if (task.item_.id_ == SUBSCRIPTION_HIGH_SPEED_MODE) {
					apdat_.ExecEvent (121, null, string.Empty, -1);
				}
			}
			base.Provisioning (task);
		}
		/// <summary>
		/// Matches by price: the number parsed from the product id is compared with GetPrice of
		/// each entry whose currency_ is 2. The first hit wins, and null is returned when nothing
		/// matches.
		/// </summary>
		ItemData SearchItem (string productId) {
			int price = GetProductId (productId);
			foreach (ItemData itemData in apdat_.itemData_) {
				if (itemData.currency_ == 2 && itemData.GetPrice() == price) {
					return itemData;
				}
			}
			return null;
		}
		ItemData SearchItem (int category, int type) {
			foreach (ItemData itemData in apdat_.itemData_) {
				if (itemData.category_ == category && itemData.type_ == type) {
					return itemData;
				}
			}
			return null;
		}
		int GetBillingItemId (string productId) {
			return GetProductId (productId) + ITEM_BASE_ID;
		}
		/// <summary>
		/// Ids starting with "gm" use the fourth underscore-separated field and all others use the
		/// second, so "item_7_case0" yields 7. A missing field or a non-numeric one throws.
		/// </summary>
		int GetProductId (string productId) {
			int index;
			if (productId.StartsWith ("gm")) {
				index = 3;
			} else {
				index = 1;
			}
			return int.Parse (StringUtil.Split (productId, "_") [index]);
		}
		int GetItemDataId (int billingItemId) {
			return billingItemId - ITEM_BASE_ID;
		}
		public override void Cancel (ApplyTask task) {
			string provisionType = task.provisionType_.ToString ();
			int provisionValue = task.provisionValueI_.Get ();
			// For "ad", the orientation is written to the top form. When the screen is wider than
			// tall, it first moves one step modulo 4, so 3 becomes 0. A save failure is swallowed
			// so that base.Cancel still runs.
			if ("ad".Equals (provisionType)) {
				int width = app_.GetWidth ();
				int height = app_.GetHeight ();
				int ori = app_.GetOrientation ();
				// 縦横が逆の場合
				if (width > height) {
					ori = (ori + 1) % 4;
				}
				var set_form = fm_.GetTopForm ();
				set_form.SetTouchValue (720896, ori);
				try {
					apdat_.SaveSystem ();
				} catch (System.Exception) {
				}
			} else if (TICKET_PRODUCT.Equals (provisionType)) {
			}
			base.Cancel (task);
		}
		/// <summary>
		/// Without loaded save data the answer is false; otherwise it is true only if form slot 0
		/// is alive with an id other than 0 or 1.
		/// </summary>
		public override bool CheckPlayingGame () {
			if (base.CheckPlayingGame ()) {
				return true;
			}
			if (apdat_.save_ == null) {
				return false;
			}
			var form = fm_.GetForm (0);
			if (form != null && form.IsAlive()) {
				int id = form.GetId ();
				if (id != 0 && id != 1) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The id goes through GetPlatformProductID so it compares in the same form the items
		/// store; the first match is returned, or null.
		/// </summary>
		public BillingItem GetBillingItem (string productId) {
			productId = BillingItem.GetPlatformProductID (productId);
			Vector items = GetItemList (true);
			for (int n = 0; n < items.Size(); n++) {
				BillingItem item = (BillingItem)items.ElementAt(n);
				if (productId.Equals (item.GetProductId ())) {
					return item;
				}
			}
			return null;
		}
	}
}
