/*
 * Stores one rail segment on a floor by its start and end coordinates.
 */
using java.io;

namespace game
{
	public class RailLine
	{
		public int floor_, startXi_, startYi_, endXi_, endYi_;
		public RailLine(int floor, int startXi, int startYi, int endXi, int endYi)
		{
			floor_ = floor;
			startXi_ = startXi;
			startYi_ = startYi;
			endXi_ = endXi;
			endYi_ = endYi;
		}
	}
}
