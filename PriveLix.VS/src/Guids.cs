/*
 * Holds the package's fixed identifiers in one place. Several appear twice: as a string constant
 * usable in attribute arguments, and as a Guid parsed once when the type is first used.
 */
using System;

namespace PriveLix.VS
{
    /// <summary>
    /// Contains GUIDs international for all assembly.
    /// </summary>
    internal class Guids
    {
        public const string Package_str = "133240D5-FAFA-4868-8FD7-5190A259E676";
        public static readonly Guid Package = new Guid(Package_str);
        public static readonly Guid CommandSet = new Guid("{161abeec-5930-4cd8-a5a6-069f6beb75b1}");
        /// <summary>
        /// Same value as CommandSet, kept under a second name.
        /// </summary>
        public static readonly Guid CommandSet_guid = CommandSet;
        public static readonly Guid SccProvider = new Guid("{937CFFD6-105A-4C00-A044-33FFB48A3B8F}");

        public const string PendingChangesKeyBinding = "{8997B46C-3897-4D82-8579-FC00D8BB918A}";
        public static readonly Guid PendingChangesKeyBinding_guid = new Guid(PendingChangesKeyBinding);

        public const string GeneralPage = "74E2C0B0-8415-46b9-8CD0-9D760CD5D434";
        public static readonly Guid GeneralPageGuid = new Guid(GeneralPage);

        public const string CodeReviewPage = "87A0ED0C-45FD-4883-B6AE-1F623A1CC9CA";
        public static readonly Guid CodeReviewPageGuid = new Guid(CodeReviewPage);

        /// <summary>
        /// Only the string form exists for the tool window identifier.
        /// </summary>
        public const string PendingChangesToolWindow = "92755723-0816-4623-955B-8AA705BF0237";
    }
}
