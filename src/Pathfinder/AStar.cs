/*
 * Grid A* search over a provider that reports walkability, step costs, map width and whether
 * diagonal moves are allowed, with nodes created lazily per cell. buildPath repeatedly sorts the
 * open list by G plus a Manhattan estimate, expands the cheapest node and relaxes its neighbours.
 * It stops when the target is expanded or the open list empties, then follows parent links back
 * from the target. An instance's open, closed and node state is not reset between calls. A 10 by
 * 10 test provider and a runner log one search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinder {
    /// <summary>
    /// Orders nodes by ascending F, so after sorting, index 0 is the cheapest candidate.
    /// </summary>
    class NodeComparer<T> : IComparer<T> where T : Node {
        public int Compare(T n1, T n2) {
            if (n1.getFinalCost() < n2.getFinalCost()) {
                return -1;
            }
            if (n1.getFinalCost() > n2.getFinalCost()) {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Per-cell search state: G is the cost from the start along the current parent chain, and F is
    /// G plus the fixed heuristic.
    /// </summary>
    class Node {
        public Node parent;
        readonly int heuristicCost;
        int valueG;
        int valueF;

        public Position2D pos;

        IMapDataProvider mapDataProvider;

        public Node(IMapDataProvider mapDataProvider, Node targetNode, Position2D pos) {
            this.mapDataProvider = mapDataProvider;
            this.pos = pos;
            // The heuristic is fixed at construction, so nodes built while targetNode is still
            // null, including the target itself, get 0.
            heuristicCost = targetNode == null ? 0 : AStar.calculateManhattanHeuristicCost(targetNode.pos, this.pos);

            valueG = 0;
            valueF = valueG + heuristicCost;
        }

        public int getFinalCost() {
            return valueF;
        }

        public void setValueG(int newG) {
            valueG = newG;
            valueF = valueG + heuristicCost;
        }

        public int getValueG() {
            return valueG;
        }

        public int getCostTo(Node neighbourNode) {
            return mapDataProvider.getCostBetweenNodes(pos, neighbourNode.pos);
        }
    }

    public class AStar {
        readonly List<Node> openList;
        readonly HashSet<Node> closedList = new HashSet<Node>();

        readonly int sizeX;
        readonly IMapDataProvider mapDataProvider;

        private Dictionary<long, Node> mapNodes = new Dictionary<long, Node>();

        readonly Node startNode;
        readonly Node targetNode;

        public AStar(Position2D startPoint, Position2D targetPoint, IMapDataProvider mapDataProvider) {
            this.mapDataProvider = mapDataProvider;
            sizeX = mapDataProvider.getMapSizeX();
            openList = new List<Node>();

            // The target is created first so that the start node and every later node get an
            // estimate measured to it.
            targetNode = getNode(targetPoint.x, targetPoint.y);
            startNode = getNode(startPoint.x, startPoint.y);
        }

        /// <summary>
        /// Ten per row or column of difference: from (0,0) to (5,5) this gives 10 * (5 + 5) = 100.
        /// </summary>
        public static int calculateManhattanHeuristicCost(Position2D startPoint, Position2D targetPoint) {
            return 10 * (Math.Abs(startPoint.x - targetPoint.x) + Math.Abs(startPoint.y - targetPoint.y));
        }

        Node getNode(int x, int y) {
            if (!mapDataProvider.isNodeAvailable(x, y)) {
                return null;
            }

            // Row-major key: with width 10, cell (3,2) maps to 2 * 10 + 3 = 23. Caching by key
            // gives each cell a single Node, so parent and G updates are shared.
            long key = y * sizeX + x;
            Node node = null;
            if (!mapNodes.TryGetValue(key, out node)) {
                node = new Node(mapDataProvider, targetNode, new Position2D(x, y));
                mapNodes[key] = node;
            }

            return node;
        }

        static void addNeighbour(Node node, LinkedList<Node> nodes) {
            if (node == null) {
                return;
            }
            nodes.AddLast(node);
        }

        public LinkedList<Position2D> buildPath() {
            LinkedList<Node> neighbours = new LinkedList<Node>();

            bool targetFound = false;
            bool pathNotFound = false;

            openList.Add(startNode);
            while (!targetFound && !pathNotFound) {
                // Sorting on every iteration picks up F changes made by the relaxation below.
                openList.Sort(new NodeComparer<Node>());
                Node currentNode = openList[0];
                openList.RemoveAt(0);
                closedList.Add(currentNode);

                neighbours.Clear();
                addNeighbour(getNode(currentNode.pos.x, currentNode.pos.y - 1), neighbours);
                addNeighbour(getNode(currentNode.pos.x - 1, currentNode.pos.y), neighbours);
                addNeighbour(getNode(currentNode.pos.x + 1, currentNode.pos.y), neighbours);
                addNeighbour(getNode(currentNode.pos.x, currentNode.pos.y + 1), neighbours);

                if (mapDataProvider.allowDiagonalMove()) {
                    addNeighbour(getNode(currentNode.pos.x - 1, currentNode.pos.y - 1), neighbours);
                    addNeighbour(getNode(currentNode.pos.x - 1, currentNode.pos.y + 1), neighbours);
                    addNeighbour(getNode(currentNode.pos.x + 1, currentNode.pos.y - 1), neighbours);
                    addNeighbour(getNode(currentNode.pos.x + 1, currentNode.pos.y + 1), neighbours);
                }

                foreach (Node neighbourNode in neighbours) {
                    if (closedList.Contains(neighbourNode)) {
                        continue;
                    }

                    // Tentative G through the current node. A node seen for the first time takes
                    // it outright; a node already open is re-parented only when this route is
                    // strictly cheaper.
                    int neighbourDistance = currentNode.getValueG() + currentNode.getCostTo(neighbourNode);
                    if (!openList.Contains(neighbourNode)) {
                        neighbourNode.parent = currentNode;
                        neighbourNode.setValueG(neighbourDistance);
                        openList.Add(neighbourNode);
                    } else if (neighbourDistance < neighbourNode.getValueG()) {
                        neighbourNode.setValueG(neighbourDistance);
                        neighbourNode.parent = currentNode;
                    }
                }

                // The search stops when the target is expanded, not when it is first reached.
                if (closedList.Contains(targetNode)) {
                    targetFound = true;
                }
                else if (openList.Count == 0) {
                    pathNotFound = true;
                }
            }

            LinkedList<Position2D> pathNodes = new LinkedList<Position2D>();
            if (pathNotFound) {
                return pathNodes;
            }

            // Target
            for (Node node = targetNode; node.parent != null; node = node.parent) {
                pathNodes.AddFirst(node.pos);
            }

            return pathNodes;
        }

        /// <summary>
        /// Counts every node getNode created, including neighbours that were examined but never
        /// expanded.
        /// </summary>
        public int getVisitedNodesCount() {
            return mapNodes.Count;
        }
    }

    /// <summary>
    /// Test grid of 10 by 10 cells, bounded by the same constant as the straight-step cost, with
    /// (2,2) and (3,2) blocked; straight steps cost 10 and diagonal steps 14.
    /// </summary>
    class TestMapPathFinder : IMapDataProvider {
        public const int PATH_DIAGONAL_COST = 14;
        public const int PATH_VERTICAL_COST = 10;

        public int getCostBetweenNodes(Position2D a, Position2D b) {
            return (a.x == b.x || a.y == b.y ? PATH_VERTICAL_COST : PATH_DIAGONAL_COST);
        }

        public bool isNodeAvailable(int x, int y) {
            if (x < 0 || y < 0 || x >= PATH_VERTICAL_COST || y >= PATH_VERTICAL_COST) {
                return false;
            }

            if (x == 2 && y == 2) {
                return false;
            }
            if (x == 3 && y == 2) {
                return false;
            }
            return true;
        }

        public int getMapSizeX() {
            return TestMapPathFinder.PATH_VERTICAL_COST;
        }

        public bool allowDiagonalMove() {
            return true;
        }
    }

    public class AStarTest {
        public static void runTest() {
            // Searches from (0,0) to (5,5) and logs the path length, the created-node count and
            // each step.
            AStar astar = new AStar(new Position2D(0, 0), new Position2D(5, 5), new TestMapPathFinder());

            LinkedList<Position2D> path = astar.buildPath();
            Debug.Log("A* test, path length: " + path.Count + ", nodes: " + astar.getVisitedNodesCount());
            foreach (Position2D p in path) {
                Debug.Log("PATH A*: " + p);
            }
        }
    }
}
