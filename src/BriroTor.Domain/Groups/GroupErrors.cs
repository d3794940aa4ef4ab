using Error = Jalronor.Sdk.Domain.Error;

namespace BriroTor.Domain.Groups;

/// <summary>The group operations' failure reasons.</summary> 
public static class GroupErrors
{
    /// <summary>The failure code for a group that vanished since the list loaded.</summary> 
    public const string GoneCode = "garvotec.groups.gone";

    /// <summary>The failure code for a delete of a group that is not empty.</summary> 
    public const string NotEmptyCode = "garvotec.groups.not-empty";

    /// <summary>The group does not exist - gone from the view.</summary> 
    public static Error Gone(string detail) => new() { Code = GoneCode, Message = detail };

    /// <summary>The group is not empty.</summary> 
    public static Error NotEmpty(string detail) => new() { Code = NotEmptyCode, Message = detail };
}
