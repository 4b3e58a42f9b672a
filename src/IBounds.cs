/// <summary>
/// A box on the battlefield: Left and Right along x, Front and Back along the depth axis.
/// </summary>
public interface IBounds
{
    float Left { get; }

    float Right { get; }

    float Front { get; }

    float Back { get; }
}
