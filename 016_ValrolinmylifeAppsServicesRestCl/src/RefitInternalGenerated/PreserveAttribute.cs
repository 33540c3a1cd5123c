/*
 * Declares a marker attribute for classes, members, enums, structs, interfaces and delegates. Its
 * two public flags, AllMembers and Conditional, have no behavior in this code, and warnings are
 * disabled around the declaration.
 */
#pragma warning disable
namespace RefitInternalGenerated
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Delegate | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Event | global::System.AttributeTargets.Field | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Struct)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        public bool AllMembers;

        public bool Conditional;
    }
}
#pragma warning restore
