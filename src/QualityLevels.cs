/// <summary>
/// Three quality levels, ordered from Bad through Normal to Good.
/// </summary>
public enum QualityLevels
{
	Bad,
	Normal,
	Good
}
