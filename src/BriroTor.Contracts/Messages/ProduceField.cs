namespace BriroTor.Contracts.Messages;

/// <summary>
/// Names the produce form field a refusal refers to; keep numbers stable.
/// </summary>
public enum ProduceField
{
    Partition = 0,
    Value = 1,
}
