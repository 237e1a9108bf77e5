/*
 * A mutable integer grid coordinate that can be copied, compared by value and printed as text.
 */
namespace Pathfinder
{
	public class Position2D
	{
		public Position2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public Position2D(Position2D pos)
		{
			this.x = pos.x;
			this.y = pos.y;
		}

		/// <summary>
		/// Compares coordinates by value, whereas == on this class compares references.
		/// </summary>
		public bool isEqual(Position2D pos)
		{
			return this.x == pos.x && this.y == pos.y;
		}

		public override string ToString()
		{
			return "(" + this.x + "; " + this.y + ")";
		}

		public int x;

		public int y;
	}
}
