/*
 * Dungeon room enums for kind, category and shape, each with a zero fallback member.
 */
namespace Lunar.Utils
{
    public enum DungeonRoomKind
    {
        /// <summary>
        /// Invalid is 0, so default(DungeonRoomKind) reads as invalid.
        /// </summary>
        Invalid,

        Entrance,
        Hall,
        Puzzle,
        Monster,
        Farm,
        Shrine,

        Treasure,
        Goal
    }

    public enum DungeonRoomCategory
    {
        Unknown,
        Main, 
		Side,
		Distant, 
		Secret
	}

	public enum DungeonRoomShape
	{
        Empty,

		Curve,
		Corridor,
		Room,
		Split,
		
	}
}
