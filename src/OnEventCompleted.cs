/*
 * Called when an event (storage start-up, a cinematic, an unwrap animation) has completed.
 */
public delegate void OnEventCompleted();
