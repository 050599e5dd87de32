/*
 * The eight compass directions of the world map, and None.
 */
public enum CardinalDirection {None, North, NorthEast, East, SouthEast, South, SouthWest, West, NorthWest}
