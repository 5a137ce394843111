using System;

namespace Crosstales.BWF.Model
{
    /// <summary>Masks the managers in the inspector.</summary>
    [Flags]
    public enum ManagerMask
    {
        /// <summary>Nothing.</summary>
        None = 0,

        /// <summary>Everything.</summary>
        All = 1,

        /// <summary>Bad Word Filter.</summary>
        BadWord = 2,

        /// <summary>Domain Filter.</summary>
        Domain = 4,

        /// <summary>Capitalization.</summary>
        Capitalization = 8,

        /// <summary>Punctuation.</summary>
        Punctuation = 16
    }
}
