/// <summary>
/// One segment of a spell shape; GrowingSegment carries it to tell its owner which segment grew.
/// </summary>
public class SpellShapeSegment {
}
