/*
 * Stand-in for the TidyTileMapper asset's pathing interfaces: a map that tells which cells an
 * entity may walk on, and the entities that path over it.
 */
namespace DopplerInteractive.TidyTileMapper.Utilities.Pathing {
	public interface IPathMap {
		bool IsWalkable(int x, int y, int z, IPathingEntity entityType);
	}
	
	public interface IPathingEntity {
	}
}
