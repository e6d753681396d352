namespace SymbianDevice
{
    public enum HandleState
    {
        Reading,
        Saveing,
        Ready,
    }

}
