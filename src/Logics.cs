/*
 * Exposes the CPBC command's two persisted options as static properties over user-scoped
 * application settings. Each setter saves immediately, so a change survives into later sessions
 * without a separate save step.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using CB_Bottom_Cover.Properties;

namespace CB_Bottom_Cover
{
    public static class Logics
    {
        public static string BlockPath
        {
            get
            {
                return Settings.Default.BlockPath;
            }
            set
            {
                Settings.Default.BlockPath = value;
                Settings.Default.Save();
            }
        }

        public static bool AutoLayerSuffix
        {
            get
            {
                return Settings.Default.AutoLayerSuffix;
            }
            set
            {
                Settings.Default.AutoLayerSuffix = value;
                Settings.Default.Save();
            }
        }
    }
}
