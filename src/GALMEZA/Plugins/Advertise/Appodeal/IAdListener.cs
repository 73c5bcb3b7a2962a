namespace GALMEZA.Plugins.Advertise.Appodeal
{
    /// <summary>
    /// A listener of one Appodeal ad type.
    /// </summary>
    public interface IAdListener
    {
        int ListenerType { get; }

        void Init(bool state);
    }
}
