/*
 * Holds one purchasable product: its table fields, a flag bitmask, a sale or purchased state and
 * purchase data, plus a provision type, value and series decoded from the product id in Init.
 * Check, On and Off test and change flag bits. CheckProvision also asks the manager, so game-only
 * items report false outside play. Serialize writes state, flags, provision and consuming.
 * Deserialize needs Init to have run first, because it keeps the flags already in memory and takes
 * only FLAG_NEW from the stream.
 */
using System;
using kairo.unity.util;
using java.io;
using system.billing.util;

namespace system.billing.ui
{
	public class BillingItem
	{
		/** ケースタイプ */
		public const int TYPE_INAPP = 0;
		public const int TYPE_SUBSCRIPTION = 1;

		/** ケースステート */
		public const int STATE_SALE = 0;
		public const int STATE_PURCHASED = 1;

		/** フラグ */
		public const int FLAG_CONSUME = 1; // 0x01 消費しますか。
		public const int FLAG_GAMEONLY = 2; // 0x02 ゲームプレイ中だけ設置出来ますか。
		public const int FLAG_NOTSALE = 4; // 0x04 ケースに含めず、単体販売しません。
		public const int FLAG_NEW = 8; // 0x08 ニューマークを表示しますか。

		internal int id_;
		internal SecureString productId_;
		internal string name_;
		internal int type_;
		internal string price_;
		internal string explain_;

		internal bool provision_;
		internal Purchase purchase_;
		internal bool purchaseNow_;
		internal SecureString provisionType_;
		internal SecureString provisionValueS_;
		internal SecureInt provisionValueI_ = new SecureInt ();
		internal SecureInt seriesNumber_ = new SecureInt ();
		internal bool testProduct_;

		internal SecureInt flag_ = new SecureInt();
		internal SecureInt state_ = new SecureInt();
		internal bool consuming_;
		internal bool recovery_;

		internal SecureString seriesName_;

		public BillingItem () {
			
		}
		/// <summary>
		/// アイテムを初期化します。
		/// </summary>
		public virtual void Init (int id, int flag, string productId, string name, string price , int type, string explain) {
			id_ = id;
			flag_ = new SecureInt (flag);
			productId_ = SecureString.ValueOf (productId);
			name_ = name;
			type_ = type;
			price_ = price == null ? string.Empty : price;
			explain_ = explain == null ? string.Empty : explain;
			state_ = new SecureInt (STATE_SALE);
			provision_ = false;
			consuming_ = false;

			seriesName_ = null;
			seriesNumber_ = new SecureInt (-1);

			// GetPlatformProductID returns its argument unchanged, so the id keeps the form it was
			// given.
			productId_ = (SecureString)GetPlatformProductID ((string)productId_);

			if (productId != null) {
				// The id is split on "_", and the first part starting with "base" or "case" is the
				// marker; "base" marks a test product. "item_0_case0" gives type "item", value
				// text "0" and value 0. "coin_100" has no marker, so targetIndex is 2 and the
				// value is 100.
				string[] s = StringUtil.Split (productId, "_");
				int targetIndex = s.Length;
				for (int n = 0; n < s.Length; n++) {
					if (s [n].StartsWith ("base") || s[n].StartsWith ("case")) {
						testProduct_ = s [n].StartsWith ("base");
						targetIndex = n;
						break;
					}
				}

				if (0 < s.Length) {
					provisionType_ = SecureString.ValueOf (s [0]);
				}
				// A value is read only when s[1] exists and is not the marker; otherwise both
				// value fields keep their earlier contents.
				if (targetIndex >= 2) {
					provisionValueS_ = SecureString.ValueOf (s [1]);
				}
				if (provisionValueS_ != null) {
					provisionValueI_ = new SecureInt (0);
					if (provisionValueS_.Equals ("on")) {
						provisionValueI_ = new SecureInt (1);
					} else if (provisionValueS_.Equals ("off")) {
						provisionValueI_ = new SecureInt (0);
					} else {
						try {
							provisionValueI_ = new SecureInt (java.lang.JInteger.ParseInt (SecureString.ToString (provisionValueS_)));
						} catch (System.Exception) {
						}
					}
				}

				// Ids with four or more parts also get a series: the first three parts joined form
				// the name and the fourth is the number, e.g. "x_5_base_2" gives "x_5_base" and 2.
				// This ParseInt has no try, so any exception it raises leaves Init.
				if (3 < s.Length) {
					seriesName_ = SecureString.ValueOf(s[0] + "_" + s[1] + "_" + s[2]);
					seriesNumber_ = new SecureInt (java.lang.JInteger.ParseInt (s[3]));
				}
			}
		}
		// アイテムのIDを取得します。
		public int GetId () {
			return id_;
		}
		public string GetProductId () {
			return SecureString.ToString (productId_);
		}
		/// <summary>
		/// アイテムの名前を取得します。
		/// </summary>
		public string GetName () {
			return name_;
		}
		public int GetItemType () {
			return type_;
		}
		/// <summary>
		/// アイテムの値段を取得します。
		/// </summary>
		public string GetPrice () {
			return price_;
		}
		/// <summary>
		/// アイテムの説明を取得します。
		/// </summary>
		public string GetExplain () {
			return explain_;
		}
		public int GetState () {
			return state_.Get ();
		}
		internal void ChangeState (int state) {
			state_ = new SecureInt (state);
		}
		public string GetProvisionType () {
			return SecureString.ToString (provisionType_);
		}
		public int GetProvisionValue () {
			return provisionValueI_.Get ();
		}
		public string GetProvisionValueText () {
			return SecureString.ToString (provisionValueS_);
		}
		public string GetSeriesName () {
			return SecureString.ToString (seriesName_);
		}
		public int GetSeriesNumber () {
			return seriesNumber_.Get ();
		}
		public bool CheckTestProduct () {
			return testProduct_;
		}
		/// <summary>
		/// Game-only items count as not provisioned whenever the manager reports no game in play,
		/// whatever provision_ holds.
		/// </summary>
		public bool CheckProvision () {
			BillingManager bmgr = BillingManager.GetInstance ();
			if (Check (FLAG_GAMEONLY) && !bmgr.CheckPlayingGame ()) {
				return false;
			} 
			return provision_;
		}
		public void SetProvision (bool provision) {
			provision_ = provision;
		}
		public Purchase GetPurchase () {
			return purchase_;
		}
		public void SetPurchase (Purchase purchase) {
			purchase_ = purchase;
		}
		public bool Check (int bit) {
			return (flag_.Get () & bit) != 0;
		}
		public void On (int bit) {
			flag_ = new SecureInt(flag_.Get () | bit);
		}
		public void Off (int bit) {
			flag_ = new SecureInt(flag_.Get () & ~bit);
		}
		public virtual void Serialize(OutputStream os) {
			// State and flags are written as single bytes, so only their low eight bits are kept.
			StreamUtil.WriteByte (os, (byte)state_.Get ());
			StreamUtil.WriteByte (os, (byte)flag_.Get ());
			StreamUtil.WriteBoolean (os, provision_);
			StreamUtil.WriteBoolean (os, consuming_);
		}
		public virtual void Deserialize (InputStream stream) {
			state_ = new SecureInt((int)StreamUtil.ReadByte (stream));
			int f = (int)StreamUtil.ReadByte (stream);
			provision_ = StreamUtil.ReadBoolean (stream);
			consuming_ = StreamUtil.ReadBoolean (stream);
			// Only the FLAG_NEW bit comes from the stored byte (a stored 9 contributes 9 & 8 = 8);
			// the other bits stay as already set in memory.
			flag_ = new SecureInt(BitUtil.Off(flag_.Get (), FLAG_NEW) | (f & FLAG_NEW));
		}

		/**
		 * プラットフォームで扱う商品IDを返します。
		 */
		public static string GetPlatformProductID (string productID) {
			return productID;
		}
	}
}
