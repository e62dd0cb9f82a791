/*
 * Describes one pending grant or cancel, built either from a BillingItem or from a gift string,
 * and copies product id, name, provision type and value into its own fields for MyBilling to
 * apply. A gift string takes one of three forms. "charaId<tab>text" is a talk message. A leading
 * "@" marks a gift handled by script, which sets nothing else. Any other string is read as
 * "productId,name". Serialize and Deserialize keep only the item index, gift text, type and notice
 * flag, and Deserialize reruns Init so every other field is rebuilt from these.
 */
using kairo.unity.util;
using kairo.unity.ui;
using java.io;
using kairo.unity.net;

namespace system.billing.ui
{
	public class ApplyTask
	{
		public BillingItem item_;
		public SecureString gift_;
		public bool notice_;
		public bool lock_;
		public int type_;

		public SecureString name_;
		public SecureString productId_;
		public SecureString provisionType_;
		public SecureString provisionValueS_;
		public SecureInt provisionValueI_ = new SecureInt ();
		public int talkCharaId_;
		public SecureString talkText_;

		public const int TYPE_PROVISION = 0;
		public const int TYPE_CANCEL = 1;
		/// <summary>
		/// Leaves every field except provisionValueI_ null until Init or Deserialize runs.
		/// </summary>
		public ApplyTask () {
			
		}
		public ApplyTask (BillingItem item, int type, bool notice) {
			Init (item, string.Empty, type, notice);
		}
		public ApplyTask (string gift) {
			Init (null, gift, TYPE_PROVISION, true);
		}
		/// <summary>
		/// Resets all derived fields to empty first, so tab and "@" gifts keep an empty product,
		/// type and value. An attached item takes priority over any gift text.
		/// </summary>
		void Init (BillingItem item, string gift, int type, bool notice) {
			item_ = item;
			gift_ = new SecureString (gift != null ? gift : string.Empty);
			type_ = type;
			notice_ = notice;
			lock_ = false;
			name_ = new SecureString (string.Empty);
			productId_ = new SecureString (string.Empty);
			provisionType_ = new SecureString (string.Empty);
			provisionValueS_ = new SecureString (string.Empty);
			provisionValueI_ = new SecureInt (0);
			if (item_ != null) {
				name_ = new SecureString (item_.GetName ());
				productId_ = new SecureString (item_.GetProductId ());
				provisionType_ = new SecureString (item_.GetProvisionType ());
				provisionValueS_ = new SecureString (item_.GetProvisionValueText ());
				provisionValueI_ = new SecureInt (item_.GetProvisionValue ());
			} else if (gift_.Length () > 0) {
				if (gift_.IndexOf ('\t') != -1) {
					var s = StringUtil.Split (gift_.ToString (), "\t");
					talkCharaId_ = java.lang.JInteger.ParseInt (s [0]);
					talkText_ = new SecureString (s [1]);
					return;
				} else if (gift_.StartsWith ("@")) { // スクリプトで処理されるのでスルー。
					return;
				} else {
					// For "coin_100" the whole string is the product id, provisionType_ becomes
					// "coin" and the value becomes 100. "on" and "off" map to 1 and 0, and a value
					// that fails to parse keeps the 0 set above.
					var s = StringUtil.Split (gift_.ToString (), ",");
					productId_ = new SecureString (s [0]);
					if (1 < s.Length) {
						name_ = new SecureString (s [1]);
					}
					s = StringUtil.Split (productId_.Get (), "_");
					if (0 < s.Length) {
						provisionType_ = new SecureString (s [0]);
					}
					if (1 < s.Length) {
						provisionValueS_ = new SecureString (s [1]);
					}
					try {
						if (provisionValueS_.Equals ("on")) {
							provisionValueI_ = new SecureInt (1);
						} else if (provisionValueS_.Equals ("off")) {
							provisionValueI_ = new SecureInt (0);
						} else {
							provisionValueI_ = new SecureInt (java.lang.JInteger.ParseInt (provisionValueS_.Get ()));
						}
					} catch (System.Exception) {
					}
					// With no name in the gift, a name is borrowed from a manager item of the same
					// provision type. An identical value text wins first, then an item whose value
					// and the gift's are both above 1, then any other. Within each group the last
					// match is kept.
					if (name_.Length () == 0) {
						BillingManager bmgr = BillingManager.GetInstance ();
						BillingItem[] items = bmgr.GetItems ();
						BillingItem select = null; // 完全に一致するアイテム。
						BillingItem exact = null;
						BillingItem inexact = null;
						for (int n = 0; n < items.Length; n++) {
							if (items [n] == null) {
								continue;
							}
							if (!items [n].GetProvisionType ().Equals (SecureString.ToString (provisionType_))) {
								continue;
							}
							if (items [n].GetProvisionValueText ().Equals (SecureString.ToString (provisionValueS_))) {
								select = items [n];
							} else if (items [n].GetProvisionValue () > 1 && provisionValueI_.Get () > 1) {
								exact = items [n];
							} else {
								inexact = items [n];
							}
						}
						if (select != null) {
							name_ = new SecureString (select.GetName ());
						} else if (exact != null) {
							name_ = new SecureString (exact.GetName ());
						} else if (inexact != null) {
							name_ = new SecureString (inexact.GetName ());
						}
					}
				}
			}
		}
		public void Serialize (OutputStream os) {
			// Writes the item's id_, or -1 when there is none; Deserialize treats it as an index
			// into GetItems and drops ids outside that array.
			StreamUtil.WriteInt (os, item_ != null ? item_.id_ : -1);
			StreamUtil.WriteString (os, gift_ != null ? gift_.Get () : string.Empty);
			StreamUtil.WriteByte (os, (byte)type_);
			StreamUtil.WriteBoolean (os, notice_);
		}
		public void Deserialize (InputStream stream) {
			BillingManager bmgr = BillingManager.GetInstance ();
			BillingItem[] items = bmgr.GetItems ();
			item_ = null;
			int id = StreamUtil.ReadInt (stream);
			if (0 <= id && id < items.Length) {
				item_ = items [id];
			}
			gift_ = new SecureString (StreamUtil.ReadString (stream));
			type_ = (int)StreamUtil.ReadByte (stream);
			notice_ = StreamUtil.ReadBoolean (stream);
			Init (item_, gift_.ToString (), type_, notice_);
		}
		public bool Enable () {
			return IsItem () || IsGift ();
		}
		public bool IsItem () {
			return item_ != null;
		}
		public bool IsGift () {
			return gift_ != null && gift_.Length () > 0;
		}
		public bool IsGiftScript () {
			return gift_ != null && gift_.Length () > 0 && gift_.StartsWith ("@");
		}
		public bool IsGameApply () {
			return IsGift () || (IsItem () && item_.Check (BillingItem.FLAG_GAMEONLY));
		}
		/// <summary>
		/// This is an overload taking ApplyTask, not an override of object.Equals. Item tasks match
		/// on the same BillingItem reference and type, and gift tasks match on gift text. Two empty
		/// tasks are equal, and mixed kinds never are.
		/// </summary>
		public bool Equals (ApplyTask obj) {
			if (IsItem () && obj.IsItem ()) {
				return item_ == obj.item_ && type_ == obj.type_;
			} else if (IsGift () && obj.IsGift ()) {
				return gift_.Equals (obj.gift_);
			} else if (!IsGift () && !IsItem () && !obj.IsGift () && !obj.IsItem ()) {
				return true;
			}
			return false;
		}
	}
}
