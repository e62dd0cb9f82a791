// 代役 (stand-in): Java 互換層の java.util.Locale。既定のロケールは .NET の現在のカルチャから取る。
using System.Globalization;

namespace java.util {
	public class JLocale {
		private string country_;

		private JLocale(string country) {
			country_ = country;
		}

		public static JLocale GetDefault() {
			// 国を持たないカルチャ (invariant, "ja" など) では Java と同じく国は空
			CultureInfo culture = CultureInfo.CurrentCulture;
			string country = "";
			if (!culture.IsNeutralCulture && culture.Name.Length > 0) {
				country = new RegionInfo(culture.Name).TwoLetterISORegionName;
			}
			return new JLocale(country);
		}

		// 国コード (大文字 2 文字, 例 "JP")
		public string GetCountry() {
			return country_;
		}
	}
}
