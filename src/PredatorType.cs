/// <summary>
/// The kinds of predator that come for the grass.
/// </summary>
public enum PredatorType { Rabbit, Goat };
