namespace Gardatra.DataView
{
    using Gardatra.Common.Permissions.Interfaces;

    /// <summary>
    /// The qualifier bits of the Dataview system permission.
    /// </summary>
    internal static class Permission
    {
        public const int Visible = (int)QualifierBits.BitOne;
        public const int Create = (int)QualifierBits.BitTwo;
        public const int Change = (int)QualifierBits.BitThree;
        public const int Delete = (int)QualifierBits.BitFour;
    }
}
