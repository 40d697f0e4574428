// Stand-in for the NiceVibrations haptics plug-in (the phone's vibration motor). Not the plug-in's
// code: no device here, each haptic is only counted.
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { LightImpact, MediumImpact, HeavyImpact }

    public static class MMVibrationManager
    {
        public static int HapticCount { get; private set; }

        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false) => HapticCount++;
    }
}
