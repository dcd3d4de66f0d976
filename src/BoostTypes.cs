/// <summary>
/// The four boost kinds: Helmet, CandyMagnet, TripleJump and DoubleChars.
/// </summary>
public enum BoostTypes { Helmet, CandyMagnet, TripleJump, DoubleChars }
