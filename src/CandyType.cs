/// <summary>
/// Candy sizes, declared in increasing order: Small, Normal, Big.
/// </summary>
public enum CandyType { Small, Normal, Big }
