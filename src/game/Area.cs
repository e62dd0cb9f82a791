/*
 * Holds a rectangle with an id and a floor number. The xi, yi, width and height properties read
 * and write the Rect fields directly. Serialize and Deserialize store all six values as ints in
 * one fixed order.
 */
using java.io;
using ext.util;

namespace game
{
    public class Area
    {
        public int id_;
        public int floor_;
        public Rect rect_;

        /// <summary>
        /// Both constructors create rect_, which the property setters and Deserialize write into.
        /// </summary>
        public Area()
        {
            rect_ = new Rect();
        }

        public Area(int id, int floor, int xi, int yi, int width, int height)
        {
            id_ = id;
            floor_ = floor;
            rect_ = new Rect(xi, yi, width, height);
        }

        public int xi
        {
            get { return rect_.x; }
            set { rect_.x = value; }
        }

        public int yi
        {
            get { return rect_.y; }
            set { rect_.y = value; }
        }

        public int width
        {
            get { return rect_.width; }
            set { rect_.width = value; }
        }

        public int height
        {
            get { return rect_.height; }
            set { rect_.height = value; }
        }

        public void Serialize(OutputStream stream)
        {
            // The order is id, floor, x, y, width and height, and Deserialize must read in exactly
            // the same order.
            kairo.unity.util.StreamUtil.WriteInt(stream, this.id_);
            kairo.unity.util.StreamUtil.WriteInt(stream, this.floor_);
            kairo.unity.util.StreamUtil.WriteInt(stream, this.xi);
            kairo.unity.util.StreamUtil.WriteInt(stream, this.yi);
            kairo.unity.util.StreamUtil.WriteInt(stream, this.width);
            kairo.unity.util.StreamUtil.WriteInt(stream, this.height);
        }

        public void Deserialize(InputStream stream)
        {
            this.id_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            this.floor_ = kairo.unity.util.StreamUtil.ReadInt(stream);
            // These setters write into the existing rect_ instead of creating a new one.
            this.xi = kairo.unity.util.StreamUtil.ReadInt(stream);
            this.yi = kairo.unity.util.StreamUtil.ReadInt(stream);
            this.width = kairo.unity.util.StreamUtil.ReadInt(stream);
            this.height = kairo.unity.util.StreamUtil.ReadInt(stream);
        }
    }
}
