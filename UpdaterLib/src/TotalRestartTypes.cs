/*
 * Flag values that combine bitwise; for example, Service | Updater is 20.
 */
using System;

namespace UpdaterLib
{
    [Flags]
    public enum TotalRestartTypes
    {
        None = 0,
        Platform = 1,
        Application = 2,
        Service = 4,
        UpdaterService = 8,
        Updater = 16
    }
}
