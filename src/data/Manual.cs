/*
 * Loads a manual entry: an id followed by an array of text strings.
 */
namespace data
{
    /// <summary>
    /// 取説データ
    /// </summary>
    public class Manual : BaseData
    {
        public string[] texts_;
        public override void Load(ext.util.StringArrayStream sa)
        {
            id_ = sa.GetInt();
            texts_ = sa.GetStringArray();
        }
    }
}
