namespace LDsdkDefineEx;

/// <summary>
/// Common base of the record and group adapters: each holds one raw native pointer.
/// </summary>
public class LDUnKnownAdapter
{
}
