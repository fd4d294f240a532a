namespace Vellenia.GameCore.Helpers
{
    public static class FlagsHelper
    {
        public static bool IsSet(int flags, int value)
        {
            return (flags & value) != 0;
        }
    }
}
