namespace Peldatia.FirmWare
{
    /// <summary>
    /// Native layer on iOS: the same stand-in answers as on Android, under the iOS tag.
    /// </summary>
    internal class IosNativeImpl : DefaultNativeImpl
    {
        public override NativeTag GetNativeTag()
        {
            return NativeTag.Ios;
        }
    }
}
