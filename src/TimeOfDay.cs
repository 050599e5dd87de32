/*
 * The parts of the day that the time system reports.
 */
public enum TimeOfDay {Morning, Day, Evening, Twilight}
