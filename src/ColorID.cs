namespace zalsafen
{
    /// <summary>
    /// Ids of the colours that the host's colour table answers through UtilAPI.GetColorById.
    /// </summary>
    public class ColorID
    {
        public const int TxtColorDesktop = 0;
        public const int TxtColorBottomBar = 1;
    }
}
