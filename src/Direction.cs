namespace MIMIC
{
    /// <summary>The way a symbol points away from the line that feeds it</summary>
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
}
