/*
 * Called with the data (or the failure message) of a completed request.
 */
public delegate void OnRequestCompleted(string data);
