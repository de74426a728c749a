// Stand-in for the device plug-in OBJCPlugin (a device, plain): no other music is playing and the device is not jailbroken.
public static class OBJCPlugin
{
    public static bool IsMusicPlaying() => false;
    public static bool IsJailbroken() => false;
}
