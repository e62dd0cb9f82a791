using System.Text;

namespace data
{
    /// <summary>
    /// メールデータ
    /// </summary>
    public class MailData : BaseData
    {
        /// <summary>
        /// メールタイプ：報告
        /// </summary>
        public const int TypeReport = 0;
        /// <summary>
        /// メールタイプ：研究
        /// </summary>
        public const int TypeResearch = 1;
        /// <summary>
        /// メールタイプ：ニュース （チケット購入スクリプト用）
        /// </summary>
        public const int TypeNews = 2;
        /// <summary>
        /// 種類の終端
        /// </summary>
        public const int TypeEnd = 3;
        /// <summary>
        /// メールカテゴリ：施設増床
        /// </summary>
        public const int CategoryAddFloor = 0;
        /// <summary>
        /// メールカテゴリ：研究報告
        /// </summary>
        public const int CategoryResearchReport = 1;
        /// <summary>
        /// メールカテゴリ：研究完成
        /// </summary>
        public const int CategoryResearchComplete = 2;
        /// <summary>
        /// メールカテゴリ：汎用
        /// </summary>
        public const int CategoryGeneral = 3;
        /// <summary>
        /// フラグ：読んだら消える
        /// </summary>
        public const int FLAG_READ_DELETE = 1;
        /// <summary>
        /// 状態:未発見
        /// </summary>
        public const int STATE_UNFINDED = 0;
        /// <summary>
        /// 状態:発見
        /// </summary>
        public const int STATE_FINDED = 1;
        /// <summary>
        /// メールの種類
        /// </summary>
        public static readonly string[] MailStrs = new string[] { "報告", "研究", "ﾆｭｰｽ" };
        /// <summary>
        /// 名称
        /// </summary>
        public string name_;
        /// <summary>
        /// メールの種類
        /// </summary>
        public int type_;
        /// <summary>
        /// メールのカテゴリ
        /// </summary>
        public int category_;
        /// <summary>
        /// 展示小学生
        /// </summary>
        public int chara_;
        /// <summary>
        /// 実行スクリプト
        /// </summary>
        public int[][] script_;
        /// <summary>
        /// 本文
        /// </summary>
        public string text_;
        /// <summary>
        /// ポップアップ
        /// </summary>
        public string popup_;
        /// <summary>
        /// 状態
        /// </summary>
        public int state_;

        public override void Load(ext.util.StringArrayStream sa)
        {
            id_ = sa.GetInt();
            name_ = sa.GetString();
            // MailStrs has one label for each type value below TypeEnd, which is three.
            type_ = sa.GetInt();
            category_ = sa.GetInt();
            chara_ = sa.GetInt();
            script_ = sa.GetIntDoubleArray();
            text_ = sa.GetString();
            popup_ = sa.GetString();
            // Flag and share columns come last in each row.
            flag_ = sa.GetInt();
            share_ = sa.GetBool();
        }

        public override void NewGame()
        {
            // Only the state is reset. All other fields come from the loaded data.
            state_ = STATE_UNFINDED;
        }
    }
}
