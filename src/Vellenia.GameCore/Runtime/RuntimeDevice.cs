namespace Vellenia.GameCore.Runtime
{
    /// <summary>
    /// The device kind the game runs on; only these two values exist.
    /// </summary>
    public enum RuntimeDevice
    {
        Computer,
        Smartphone,
    }
}
