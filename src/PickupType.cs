/*
 * What a pickup gives: World_Color is the score for the share of the world coloured; the others
 * are the colours the player collects.
 */
public enum PickupType {World_Color, Fire, Red, Yellow, Blue}
