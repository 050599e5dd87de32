/*
 * A diamond marker placed as scenery on a tile; where one stands, no plant grows.
 */
public class DiamondNode : SceneryObject {
}
