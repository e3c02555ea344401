namespace PriveLix.VS.Interface
{
    public enum PathStatus
    {
        None,
        Green,
        Yellow,
        Red,
    }
}
