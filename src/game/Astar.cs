/*
 * Builds, for each map floor, a grid of nodes whose costs and links come from the floor's map
 * chips, then finds routes between cells with a best-first search and caches the smoothed results.
 * AddNodeArray must run for a floor before SearchRoute or GetNode use it, since both read that
 * floor's array from nodes_. Each search resets and reuses the instance's route list, open list
 * and per-node fields, so SearchRoute returns a copy that later searches cannot overwrite. Cached
 * routes stay until ClearCache is called, even when AddNodeArray rebuilds a floor.
 */
using System;
using System.Collections.Generic;
using java.lang;
using java.util;
using kairo.unity.core;
using UnityEngine;

namespace game
{
	public class Astar
	{
		private Map map_;
		/// <summary>
		/// Node picked in the current pass of _searchRoute; it only has meaning during a search.
		/// </summary>
		private Node current_;
		/// <summary>
		/// One node array per floor, laid out row by row as xi + yi * width.
		/// </summary>
		private Dictionary<JInteger, Node[]> nodes_;
		
		/// <summary>
		/// Filled by _searchRoute from goal to start, and cleared at the start of each search.
		/// </summary>
		private Vector<Node> route_;
		/// <summary>
		/// Nodes are added here but never removed; ones already finished are skipped through
		/// hasDone_.
		/// </summary>
		private Vector<Node> openList_;
		private Vector<Node> closeList_;
		
		/// <summary>
		/// Finished routes keyed by the number built in SearchRoute; only ClearCache empties it.
		/// </summary>
		private Dictionary<long, Vector<Node>> cache_;

		public Astar(Map map)
		{
		    map_  = map;
		    nodes_ = new Dictionary<JInteger, Node[]>();
		    route_ = new Vector<Node>();
		    openList_ = new Vector<Node>();
		    closeList_ = new Vector<Node>();
		    cache_ = new Dictionary<long, Vector<Node>>();
		}

		public static Vector2D[] NODE_DIRECTIONS = {
		    new Vector2D(0, 0), new Vector2D(17, 0), new Vector2D(-17, 0),
		    new Vector2D(0, -9), new Vector2D(0, 9), new Vector2D(11, -6),
		    new Vector2D(11, 6), new Vector2D(-11, 6), new Vector2D(-11, -6)
		};
		private static int DIR_RIGHT = 1;
		private static int DIR_LEFT = 2;
		private static int DIR_UP = 3;
		private static int DIR_DOWN = 4;
		private static int DIR_UPPER_RIGHT = 5;
		private static int DIR_LOWER_RIGHT = 6;
		private static int DIR_LOWER_LEFT = 7;
		private static int DIR_UPPER_LEFT = 8;

		/// <summary>
		/// Each flag is a distinct single bit.
		/// </summary>
		public static int FLAG_GOAL_IS_DESK  = 1;
		public static int FLAG_GOAL_IS_EQUIP = 2;
		public static int FLAG_GOAL_IS_STAFF = 4;

		/**
		 * @brief たった1経路のためだけのノードリスト
		 */
		private static Vector<Node> temp_ = new Vector<Node>();

		/**
		 * @brief ノード配列を作成し、byteData用に登録する.
		 * 経路をつないでいく
		 * 一方通行は考えない
		 */
		public void AddNodeArray(int floor)
		{
			// Dictionary.Add below throws on an existing key, so an existing array for this floor
			// is dropped first.
			if (nodes_.ContainsKey((JInteger)(floor)))
			{
				RemoveNodeArray(floor);
			}

			int widthNum  = map_.GetWidthNum(floor);
			int heightNum = map_.GetHeightNum(floor);

			MapChip[][] mapchips = map_.floor_[floor].mapchips_;
			// Row-major: cell (3,2) on a floor 10 wide is stored at index 23.
			Node[] nodes = new Node[widthNum * heightNum];
			for (int yi = 0; yi < heightNum; yi++)
			{
			    for (int xi = 0; xi < widthNum; xi++)
			    {
			        Node node = new Node(xi, yi);

			        MapChip mapchip = mapchips[yi][xi];
			        data.ChipModel chipData = mapchip.GetModel();
			        // Starts from the model's cost; the branches below can only replace it with
			        // 5000, which the search adds when stepping out of this node, so such cells
			        // are costly but still part of the graph.
			        node.cost_ = chipData.cost_;

			        // 通路なら通り方をチェック
			        if (mapchip.GetModel(false).type_ == 2 && mapchip.GetFrame(false) != 0)
			        {
			            // 無視

			            // ドアの場合

			        }
			        else if (chipData.type_ == 6)
			        {

			            // 通り方チェック
			            int frame = mapchip.GetFrame();

			            // 斜めなら無視
			            if (frame % 2 == 1)
			            {
			                // Odd frames mark the cell at 5000.
			                node.cost_ = 5000;
			            }
			            else
			            {
			                // Even frames give half 0 to 3: frames 0 and 4 mark building chips
			                // [0][0] and [1][0], frames 2 and 6 mark [0][0] and [0][1]; larger
			                // frames change nothing.
			                int half = frame / 2;
			                MapChip[][] buildingChips = mapchip.building_.mapchips_;
			                if (half == 0)
			                {
			                    if (mapchip == buildingChips[0][0] || mapchip == buildingChips[1][0])
			                    {
			                        node.cost_ = 5000;
			                    }
			                }
			                else if (half == 1)
			                {
			                    if (mapchip == buildingChips[0][0] || mapchip == buildingChips[0][1])
			                    {
			                        node.cost_ = 5000;
			                    }
			                }
			                else if (half == 2)
			                {
			                    if (mapchip == buildingChips[0][0] || mapchip == buildingChips[1][0])
			                    {
			                        node.cost_ = 5000;
			                    }
			                }
			                else if (half == 3)
			                {
			                    if (mapchip == buildingChips[0][0] || mapchip == buildingChips[0][1])
			                    {
			                        node.cost_ = 5000;
			                    }
			                }
			            }
			        }
			        else if (chipData.type_ == 5)
			        {
			            int sizeWidth = chipData.sizeWidth_;
			            int sizeHeight = chipData.sizeHeight_;

			            if (mapchip.building_ != null)
			            {
			                /// 店舗内オブジェクト
			                if (sizeWidth > 1 || sizeHeight > 1)
			                {
			                    /// 2x2以上のブロック

			                    MapChip[][] buildingChips = mapchip.building_.mapchips_;
			                    // Positions below are measured against the building's first chip.
			                    MapChip baseMapchip = buildingChips[0][0];

			                    if (sizeWidth == 2 && sizeHeight == 2)
			                    {
			                        int dir = mapchip.GetFrame();
			                        // Frames 1 and 2 mark cells with x and y both below base+1;
			                        // any other frame marks only the cell at base+(1,1).
			                        if (dir == 1 || dir == 2)
			                        {
			                            if (mapchip.xi_ < baseMapchip.xi_ + sizeWidth-1 &&
			                                mapchip.yi_ < baseMapchip.yi_ + sizeHeight - 1)
			                            {
			                                node.cost_ = 5000;
			                            }
			                        }
			                        else
			                        {
			                            if (mapchip.xi_ == baseMapchip.xi_ + sizeWidth - 1 &&
			                                mapchip.yi_ == baseMapchip.yi_ + sizeHeight - 1)
			                            {
			                                node.cost_ = 5000;
			                            }
			                        }
			                    }
			                    else if (sizeWidth == 4 && sizeHeight == 4)
			                    {
			                        // Marks cells with x and y both below base+3, e.g. with base
			                        // (10,10) the cells up to (12,12), leaving the last row and
			                        // column at model cost.
			                        if (mapchip.xi_ < baseMapchip.xi_ + sizeWidth - 1 &&
			                            mapchip.yi_ < baseMapchip.yi_ + sizeHeight - 1)
			                        {
			                            node.cost_ = 5000;
			                        }
			                    }
			                }
			            }
			        }
			        else if (chipData.Check(4) &&
			                 chipData.Check(32))
			        {
			            /// LとRなら通過可
			            /// Uと左右なら通過不可

			            MapChip chip = map_.GetMapChipAt(floor, xi + 1, yi);
			            // The cell is marked if either horizontal neighbour is missing or its
			            // unmodified model fails Check(32); it keeps its cost only when both pass.
			            if (chip == null || !chip.GetModel(false).Check(32))
			            {
			                node.cost_ = 5000;
			            }
			            chip = map_.GetMapChipAt(floor, xi - 1, yi);
			            if (chip == null || !chip.GetModel(false).Check(32))
			            {
			                node.cost_ = 5000;
			            }
			        }

			        nodes[xi + yi * widthNum] = node;
			    }
			}

			// Registered before ConnectNeighbors because AddNeighbor looks nodes up through
			// GetNode, which reads nodes_.
			nodes_.Add((JInteger)(floor), nodes);

			// 各ノードに隣接ノードリストを追加する
			ConnectNeighbors(floor);
		}

		/// <summary>
		/// Afterwards GetNode for an in-range cell on this floor throws KeyNotFoundException, as
		/// the dictionary indexer does for a missing key.
		/// </summary>
		public void RemoveNodeArray(int floor)
		{
			nodes_.Remove((JInteger)(floor));
		}

		/**
		 * @brief 経路データを作成
		 */
		public Vector<Node> SearchRoute(int floor, int startX, int startY, int goalX, int goalY)
		{
			// Example: floor 1, start (2,3), goal (4,5) gives 1 + 20 + 3000 + 400000 + 50000000 =
			// 50403021.
			long hash = floor + startX*10 + startY*1000 + goalX*100000 + goalY*10000000;
			if (cache_.ContainsKey(hash))
			{
    		    // A hit returns the cached Vector itself, so all callers with the same key share
    		    // one instance.
    		    return cache_[hash];
			}

			// (e)最短経路を求める
			_searchRoute(floor, startX, startY, goalX, goalY);

			/// スムージング
			for (int i = 0; i < 2; ++i)
			{
    			// Two passes; a middle node is dropped when four consecutive nodes line up, e.g.
    			// (0,0),(1,0),(2,0),(3,0) loses (1,0).
    			for (int ni = 0; ni < route_.Size() - 2; ++ni)
    			{
        			Node prev = route_.ElementAt(ni);
					Node next = route_.ElementAt(ni+2);
        			if (prev.xi_ == next.xi_ || prev.yi_ == next.yi_)
        			{
				        if (ni+3 < route_.Size())
				        {
    				        Node afterNext = route_.ElementAt(ni+3);
    				        if (afterNext.xi_ == prev.xi_ && afterNext.xi_ == next.xi_
    				            || afterNext.yi_ == prev.yi_ && afterNext.yi_ == next.yi_)
    				        {
    				            route_.RemoveElementAt(ni+1);
							    // Together with the loop's ++, this re-examines the same index
							    // against the nodes that shifted down.
							    ni--;
							    continue;
				            }
				        }
        			}
    			}
			}
			
			int size = route_.Size();
			// route_ is cleared by the next search, so the cache and the caller get their own
			// copy.
			Vector<Node> newRoute = new Vector<Node>(size);
			for (int i = 0; i < size; ++i)
			{
				newRoute.Add(route_.ElementAt(i));
			}
			
			// When no route is found route_ stays empty, so an empty route is cached and returned
			// for this key.
			cache_.Add(hash, newRoute);

			return newRoute;
		}

		/**
		 * @brief 経路データを作成
		 */
		private Vector<Node> _searchRoute(int floor, int startX, int startY, int goalX, int goalY)
		{
			// Set when the goal turns up as a neighbour; the next pass then traces the route even
			// if no open node remains, because that check comes before the null check.
			bool _isGoal = false;
			int loopNum = 0;

			// 初期化
			route_.RemoveAllElements();
			openList_.RemoveAllElements();
			closeList_.RemoveAllElements();
			// Every node on the floor is reset, since nodes keep costs and parents from the
			// previous search.
			foreach (var node in nodes_[(JInteger)floor])
			{
				node.g_ = Node.COST_MAX;
				node.h_ = Node.COST_MAX;
				node.parent_ = null;
				node.hasDone_ = false;
			}

			Node startNode = GetNode(floor, startX, startY);
			Node goalNode  = GetNode(floor, goalX, goalY);
			
			// スタートとゴールが同じなら
			if (startX == goalX && startY == goalY)
			{
				// Same cell: the route holds that node twice, goal entry first.
				route_.Add(goalNode);
				route_.Add(startNode);
				return route_;
			}

			startNode.parent_ = null;
			startNode.CalculateCost(goalNode);

			// Openリストに格納
			openList_.Add(startNode);

			// オープンリストがなくなるまで繰り返し
			while(!openList_.IsEmpty())
			{
				current_ = null;

				// 最小コストを求める
				// 必ずどれかのノードは確定に入るので、コスト算出済みのノードがある
				int cost = int.MaxValue;
				// Linear scan for the lowest g_ + h_ among open nodes not yet done; on a tie the
				// earliest in the list wins.
				for(int i=0, len=openList_.Size(); i < len; ++i)
				{
					Node node = openList_.ElementAt(i);
					// netnode に関しては確定ナノードならスキップ
					if (node.hasDone_) continue;
					int currrentCost = node.g_ + node.h_;
					if (currrentCost < cost)
					{
						cost = currrentCost;
						current_ = node;
					}
				}
				
				// 目標探索ならゴールまでたどる
				if (current_ == goalNode || _isGoal)
				{
					// Follows parent_ links from the goal; the start node has no parent, so it is
					// appended after the loop.
					for (Node node = goalNode;
						 node.parent_ != null;
						 node = node.parent_)
					{
						route_.Add(node);
					}
					route_.Add(startNode);

					return route_;
				}
				// Reached when every open node is done and the goal was never linked.
				if (current_ == null)
				{
					kairo.unity.util.Log.Info("[Astar._searchRoute] 未確定ノードがない start("+startX+", "+startY+"), goal("+goalX+", "+goalY+")", null);
					return null;
				}
				
				// Marking it done is what keeps it out of later scans.
				current_.hasDone_ = true;

				// 現在の親ノードの隣接ノードリストを取得
				foreach (Node neighbor in current_.neighbors_)
				{
					// The goal takes current_ as parent and the remaining neighbours of current_
					// are not scanned.
					if (neighbor == goalNode)
					{
						// ゴールだった
						_isGoal = true;
						neighbor.parent_ = current_;
						break;
					}

					if (neighbor.hasDone_)
					{
						// コスト算出済みなら飛ばす
						continue;
					}

					int dx1 = JMath.Abs(neighbor.xi_ - current_.xi_);
					int dy1 = JMath.Abs(neighbor.yi_ - current_.yi_);
					int dx2 = JMath.Abs(neighbor.xi_ - goalNode.xi_);
					int dy2 = JMath.Abs(neighbor.yi_ - goalNode.yi_);
					// Neighbours are orthogonal, so cost1 is 1 plus the cost of the node being
					// left and cost2 is the Manhattan distance to the goal; e.g. leaving a
					// 5000-cost node for a cell 3 columns and 4 rows from the goal gives 5001 and
					// 7.
					int cost1 = dx1 + dy1 + current_.cost_;
					int cost2 = dx2 + dy2;

					// 親ノードを登録する
					if (current_.g_ + cost1 + cost2 < neighbor.g_ + neighbor.h_)
					{
						// 親を新規ノードに張り替え
						neighbor.parent_ = current_;
						// 子ノードのコストを確定させて更新
						neighbor.CalculateCost(goalNode);
						// Keeps a node from entering the open list twice when its parent is
						// replaced.
						if (openList_.IndexOf(neighbor) == -1)
						{
							openList_.AddElement(neighbor);
						}
					}
				}

				loopNum++;
			}
			
			return route_;
		}

		/// <summary>
		/// 指定のノードへのノード配列を作る.
		/// </summary>
		private void ConnectNeighbors(int floor)
		{
		    // Links every cell of the floor in turn, then empties the shared scratch list.
		    int widthNum = map_.GetWidthNum(floor);
		    int heightNum = map_.GetHeightNum(floor);
			for (int yi = 0; yi < heightNum; ++yi)
			{
			    for (int xi = 0; xi < widthNum; ++xi)
			    {
			        AddNeighbor(floor, xi, yi);
			    }
			}
			
			// 使い終わったので、次のためにもリストを初期化
			temp_.RemoveAllElements();
		}

		private void AddNeighbor(int floor, int nodeX, int nodeY)
		{
			// GetNode returns null outside the grid.
			Node node = GetNode(floor, nodeX, nodeY);
			if (node == null) return;
			
			// 一旦リストを初期化
			temp_.RemoveAllElements();

			MapChip[][] mapchips = map_.GetMapChips(floor);

			// 隣接マスを縦にみていく
			for (int yi2=nodeY-1; yi2 <= nodeY+1; ++yi2)
			{
			    // 隣接マスを横にみていく
			    for (int xi2 = nodeX - 1; xi2 <= nodeX + 1; ++xi2)
			    {
			        // 自分は無視
			        if (xi2 == nodeX && yi2 == nodeY) continue;

			        // 上下左右のノードだけ選ぶ
			        if (xi2 == nodeX - 1 && yi2 == nodeY - 1)
			        {
			            // These four skips are the diagonals, leaving at most four neighbours.
			            continue;
			        }
			        if (xi2 == nodeX + 1 && yi2 == nodeY - 1)
			        {
			            continue;
			        }
			        if (xi2 == nodeX - 1 && yi2 == nodeY + 1)
			        {
			            continue;
			        }
			        if (xi2 == nodeX + 1 && yi2 == nodeY + 1)
			        {
			            continue;
			        }

			        // そもそもノードが存在しない（壁）の場合は見ない
			        Node neighbor = GetNode(floor, xi2, yi2);
			        if (neighbor == null) continue;

			        // マップチップがなければ見ない
			        MapChip mapchip = mapchips[yi2][xi2];
			        // Empty chips, and chips whose model or unmodified model passes
			        // Check(268435456), are left unlinked, so unlike 5000-cost cells they cannot
			        // be entered at all.
			        if (mapchip.IsEmptyChip())
			        {
			            continue;
			        }

			        data.ChipModel chipModel = mapchip.GetModel();

			        // hitArea(通行不可マス)があれば見ない
			        if (chipModel.Check(268435456) ||
			            mapchip.GetModel(false).Check(268435456))
			        {
			            
			            continue;
			        }

			        Building building = mapchip.building_;
			        if (building != null)
			        {
			            MapChip[][] buildingChips = building.mapchips_;
			            if (chipModel.type_ == 6)
			            {
			            }
			        }
			        
			        // temp_ is static, so every Astar instance shares this scratch list.
			        temp_.Add(neighbor);
			    }
			}

			// The array is sized to the collected count and filled from temp_.
			node.neighbors_ = new Node[temp_.Size()];
			temp_.CopyInto(node.neighbors_);
		}

		public Node GetNode(int floor, int xi, int yi)
		{
			// サイズ外ならnull
			if (xi < 0 || yi < 0 ||
				xi >= map_.GetWidthNum(floor) || yi >= map_.GetHeightNum(floor))
			{
				return null;
			}
			
			Node[] nodes = nodes_[(JInteger)floor];
			// Same row-major index as AddNodeArray.
			return nodes[xi + yi * map_.GetWidthNum(floor)];
		}

		public void ClearCache()
		{
			// Cached routes are dropped only here.
			cache_.Clear();
		}
	}
}
