/*
 * Abstracts map queries: node availability, step costs, x size and diagonal permission.
 */
namespace Pathfinder
{
	public interface IMapDataProvider
	{
		int getCostBetweenNodes(Position2D a, Position2D b);

		bool isNodeAvailable(int x, int y);

		int getMapSizeX();

		bool allowDiagonalMove();
	}
}
