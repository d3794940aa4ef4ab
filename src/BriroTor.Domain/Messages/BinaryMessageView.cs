/*
 * Body and payload kinds; both enums start with Null and Empty as values zero and one.
 */
namespace BriroTor.Domain.Messages;

public enum BodyKind
{
    Null,
    Empty,
    Json,
    Text,
    Binary
}

public enum PayloadKind
{
    Null,
    Empty,
    Text,
    Binary
}
