/*
 * An active and inactive state enum, with 0 as Inactive, and fixed source-name strings such as
 * "Browse" and "Importation".
 */
using System;

namespace Torrira.Data.BusinessProcess
{
    public enum StateEnum
    {
        Inactive = 0,
        Active = 1
    }

    public static class Sources
    {
        public const String BrowseSource = "Browse";
        public const String OpenEndSource = "Open End";
        public const String ImportationSource = "Importation";
        public const String CallBackSource = "Callback Assignment";
    }
}
