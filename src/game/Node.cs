/*
 * A* search node on the grid with its cost terms and parent link.
 */
using ext.util;
using kairo.unity.ui;
using java.util;
using java.lang;
namespace game
{
	public class Node
	{
		public static int COST_MAX = 99999999;

		public sbyte xi_;

		public sbyte yi_;

		public bool hasDone_;

		public int cost_;

		public int g_;

		public int h_;

		public Node parent_;

		public Node[] neighbors_;

		public Node(int xi, int yi)
		{
			this.xi_ = (sbyte)xi;
			this.yi_ = (sbyte)yi;
		}

		/// <summary>
		/// g adds this node's cost, the parent's g and the Manhattan step; h is Manhattan distance
		/// to goal, e.g. (2,3) to (5,1) gives 5.
		/// </summary>
		public void CalculateCost(Node goal)
		{
			if (this.parent_ != null)
			{
				int distance = JMath.Abs(this.xi_ - this.parent_.xi_) + JMath.Abs(this.yi_ - this.parent_.yi_);
				this.g_ = this.cost_ + this.parent_.g_ + distance;
			}
			else
			{
				this.g_ = this.cost_;
			}
			this.h_ = JMath.Abs(this.xi_ - goal.xi_) + JMath.Abs(this.yi_ - goal.yi_);
		}
	}
}
