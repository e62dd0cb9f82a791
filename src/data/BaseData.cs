using java.io;
using ext.util;

namespace data
{
	/// <summary>
	/// データの基底クラス
	/// BootForm がデータファイルの 1 行ごとに生成して Load し、
	/// AppData がセーブ(Serialize)・シェアセーブ(SerializeShare)を行う。
	/// </summary>
	public abstract class BaseData
	{
		/// <summary>
		/// アプリデータ
		/// </summary>
		public static main.AppData apdat_ = main.AppData.GetInstance();

		/// <summary>
		/// ID
		/// </summary>
		public int id_;
		/// <summary>
		/// フラグ
		/// </summary>
		public int flag_;
		/// <summary>
		/// シェア(全駅共通)データか
		/// </summary>
		public bool share_;
		/// <summary>
		/// NEW表示
		/// </summary>
		public bool new_;
		/// <summary>
		/// NEWを消してよいか(一度見た)
		/// </summary>
		public bool deleteNew_;

		/// <summary>
		/// データロード(データファイルの 1 行)
		/// </summary>
		public abstract void Load(StringArrayStream sa);

		/// <summary>
		/// ニューゲーム時の初期化
		/// </summary>
		public virtual void NewGame()
		{
		}

		/// <summary>
		/// 図鑑用初期化
		/// </summary>
		public virtual void Share()
		{
		}

		/// <summary>
		/// フラグチェック
		/// </summary>
		public bool Check(int flag)
		{
			return (flag_ & flag) != 0;
		}

		/// <summary>
		/// シリアライズ
		/// </summary>
		public virtual void Serialize(OutputStream stream)
		{
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		public virtual void Deserialize(InputStream stream)
		{
		}

		/// <summary>
		/// デシリアライズ後の処理
		/// </summary>
		public virtual void Deserialized()
		{
		}

		/// <summary>
		/// シェアシリアライズ
		/// </summary>
		public virtual void SerializeShare(OutputStream stream)
		{
		}

		/// <summary>
		/// シェアデシリアライズ
		/// </summary>
		public virtual void DeserializeShare(InputStream stream)
		{
		}
	}
}
